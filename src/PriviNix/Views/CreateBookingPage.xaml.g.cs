using PriviNix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriviNix
{
    public partial class CreateBookingPage : ContentPage
    {
        private CreateBookingPage ThisPage;

        public CreateBookingPage() => InitializeComponent();

        private void InitializeComponent()
        {
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ThisPage", this);
            ThisPage = this;
            Title = "New booking";
            BackgroundColor = ResourceColor.Get("Off-White");
            var small = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            var grey = ResourceColor.Get("Grey-Light-1");
            var primary = ResourceColor.Get("Primary");
            var stack = new StackLayout { Padding = new Thickness(17, 12, 17, 17), Spacing = 8 };
            stack.Children.Add(new Label { Text = "New booking", Style = (Style)FindResource("PageTitle") });
            PlainListPage.AddList(stack, "Building", "Buildings", CreateBuildingItemTemplate());
            PlainListPage.AddList(stack, "Amenity", "Amenities", CreateAmenityCellTemplate());
            PlainListPage.AddList(stack, "Tenant", "Tenants", CreateTenantCellTemplate());
            stack.Children.Add(new Label { Text = "Day", FontSize = small, TextColor = grey });
            var calendar = new CalendarView();
            calendar.SetBinding(CalendarView.SelectedDatesProperty, "SelectedDates", BindingMode.TwoWay);
            stack.Children.Add(calendar);
            var fromTap = new TapGestureRecognizer();
            fromTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnFromTimeCaptionTapped");
            var fromCaption = new Label { FontSize = small, TextColor = grey, GestureRecognizers = { fromTap } };
            fromCaption.SetBinding(Label.TextProperty, "FromTimeString");
            stack.Children.Add(fromCaption);
            PlainListPage.AddList(stack, null, "FromTimes", FromTimeTemplate).SetBinding(IsVisibleProperty, "FromTimesVisible");
            var toTap = new TapGestureRecognizer();
            toTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnToTimeCaptionTapped");
            var toCaption = new Label { FontSize = small, TextColor = grey, GestureRecognizers = { toTap } };
            toCaption.SetBinding(Label.TextProperty, "ToTimeString");
            stack.Children.Add(toCaption);
            PlainListPage.AddList(stack, null, "ToTimes", new DataTemplate(CreateToTimeCell)).SetBinding(IsVisibleProperty, "ToTimesVisible");
            var message = new Label { FontSize = small, TextColor = ResourceColor.Get("Red") };
            message.SetBinding(Label.TextProperty, "Message");
            message.SetBinding(IsVisibleProperty, "MessageVisible");
            stack.Children.Add(message);
            var busy = new ActivityIndicator { Color = primary, HorizontalOptions = LayoutOptions.CenterAndExpand };
            busy.SetBinding(ActivityIndicator.IsRunningProperty, "IsBooking");
            busy.SetBinding(IsVisibleProperty, "IsBooking");
            stack.Children.Add(busy);
            stack.Children.Add(PlainListPage.CreateButton("Book", "OnBookTapped", primary, Color.White));
            stack.Children.Add(PlainListPage.CreateButton("Cancel", "OnCancelTapped", Color.Transparent, primary));
            Content = new ScrollView { Content = stack };
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private DataTemplate CreateAmenityCellTemplate()
        {
            return new DataTemplate(() =>
            {
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnAmenitySelected", source: ThisPage));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                var checkBoxImage = new Image();
                checkBoxImage.SetBinding(Image.SourceProperty, "CheckBoxImage");
                var nameLabel = new Label { VerticalOptions = LayoutOptions.CenterAndExpand, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                var row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 6), Children = { checkBoxImage, nameLabel }, GestureRecognizers = { tap } };
                return new ViewCell { View = row };
            });
        }
    }
}
