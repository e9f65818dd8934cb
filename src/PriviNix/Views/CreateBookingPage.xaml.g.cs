using PriviNix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriviNix
{
    public partial class CreateBookingPage : ContentPage
    {
        private global::PriviNix.CreateBookingPage ThisPage;

        public CreateBookingPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void InitializeComponent()
        {
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ThisPage", this);
            ThisPage = this;
            Title = "New booking";
            BackgroundColor = (Color)FindResource("Off-White");

            var stack = new StackLayout { Padding = new Thickness(17, 12, 17, 17), Spacing = 8 };
            stack.Children.Add(new Label { Text = "New booking", Style = (Style)Application.Current.Resources["PageTitle"] });

            stack.Children.Add(CreateCaption("Building", null));
            stack.Children.Add(CreateList("Buildings", CreateBuildingItemTemplate(), null));

            stack.Children.Add(CreateCaption("Amenity", null));
            stack.Children.Add(CreateList("Amenities", CreateAmenityCellTemplate(), null));

            stack.Children.Add(CreateCaption("Tenant", null));
            stack.Children.Add(CreateList("Tenants", CreateTenantCellTemplate(), null));

            stack.Children.Add(CreateCaption("Day", null));
            var calendar = new CalendarView { AllowMultipleSelection = false };
            calendar.SetBinding(CalendarView.SelectedDatesProperty, new Binding("SelectedDates", BindingMode.TwoWay));
            stack.Children.Add(calendar);

            var fromCaption = CreateCaption(null, "OnFromTimeCaptionTapped");
            fromCaption.SetBinding(Label.TextProperty, "FromTimeString");
            stack.Children.Add(fromCaption);
            stack.Children.Add(CreateList("FromTimes", FromTimeTemplate, "FromTimesVisible"));

            var toCaption = CreateCaption(null, "OnToTimeCaptionTapped");
            toCaption.SetBinding(Label.TextProperty, "ToTimeString");
            stack.Children.Add(toCaption);
            stack.Children.Add(CreateList("ToTimes", new DataTemplate(LoadDataTemplate), "ToTimesVisible"));

            var message = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = (Color)FindResource("Red") };
            message.SetBinding(Label.TextProperty, "Message");
            message.SetBinding(VisualElement.IsVisibleProperty, "MessageVisible");
            stack.Children.Add(message);

            var busy = new ActivityIndicator { Color = (Color)FindResource("Primary"), HorizontalOptions = LayoutOptions.CenterAndExpand };
            busy.SetBinding(ActivityIndicator.IsRunningProperty, "IsBooking");
            busy.SetBinding(VisualElement.IsVisibleProperty, "IsBooking");
            stack.Children.Add(busy);

            var book = new Button { Text = "Book", TextColor = Color.White, BackgroundColor = (Color)FindResource("Primary"), Margin = new Thickness(0, 12, 0, 0) };
            book.SetBinding(Button.CommandProperty, "OnBookTapped");
            stack.Children.Add(book);
            var cancel = new Button { Text = "Cancel", TextColor = (Color)FindResource("Primary"), BackgroundColor = Color.Transparent };
            cancel.SetBinding(Button.CommandProperty, "OnCancelTapped");
            stack.Children.Add(cancel);

            Content = new ScrollView { Content = stack };
        }

        private DataTemplate CreateAmenityCellTemplate()
        {
            return new DataTemplate(() =>
            {
                var row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 6, 0, 6) };
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnAmenitySelected", source: ThisPage));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                row.GestureRecognizers.Add(tap);

                var checkBox = new Image();
                checkBox.SetBinding(Image.SourceProperty, new Binding("IsSelected", converter: (IValueConverter)FindResource("BoolToCheckBoxIconSource")));
                row.Children.Add(checkBox);

                var name = new Label { VerticalOptions = LayoutOptions.CenterAndExpand, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                name.SetBinding(Label.TextProperty, "Name");
                row.Children.Add(name);
                return new ViewCell { View = row };
            });
        }

        private Label CreateCaption(string text, string tapCommand)
        {
            var caption = new Label { Text = text, Margin = new Thickness(0, 8, 0, 0), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = (Color)FindResource("Grey-Mid-1") };
            if (tapCommand != null)
            {
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, tapCommand);
                caption.GestureRecognizers.Add(tap);
            }
            return caption;
        }

        private static NestedListView CreateList(string itemsPath, DataTemplate template, string visiblePath)
        {
            var list = new NestedListView { HasUnevenRows = true, SelectionMode = ListViewSelectionMode.None, SeparatorVisibility = SeparatorVisibility.None, ItemTemplate = template };
            list.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            if (visiblePath != null)
                list.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
            return list;
        }
    }
}
