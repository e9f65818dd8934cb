using PriviNix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriviNix
{
    public partial class BookingCalendarPage : ContentPage
    {
        private global::PriviNix.BookingCalendarPage ThisPage;

        public BookingCalendarPage()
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
            Title = "Calendar";
            BackgroundColor = (Color)Application.Current.Resources["Off-White"];

            var stack = new StackLayout { Padding = new Thickness(17, 12, 17, 17), Spacing = 8 };
            stack.Children.Add(new Label { Text = "Amenity bookings", Style = (Style)Application.Current.Resources["PageTitle"] });

            stack.Children.Add(CreateCaption("Building"));
            stack.Children.Add(CreateList("Buildings", CreateBuildingItemTemplate()));

            stack.Children.Add(CreateCaption("Amenity"));
            stack.Children.Add(CreateList("Amenities", CreateAmenityItemTemplate()));

            stack.Children.Add(CreateCaption("Day"));
            var calendar = new CalendarView { AllowMultipleSelection = false };
            calendar.SetBinding(CalendarView.SelectedDatesProperty, new Binding("SelectedDates", BindingMode.TwoWay));
            stack.Children.Add(calendar);

            var bookingsCaption = CreateCaption(null);
            bookingsCaption.SetBinding(Label.TextProperty, "BookingsCaption");
            stack.Children.Add(bookingsCaption);
            var noBookings = new Label { Text = "No bookings on this day.", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = (Color)Application.Current.Resources["Grey-Light-1"] };
            noBookings.SetBinding(VisualElement.IsVisibleProperty, "NoBookingsVisible");
            stack.Children.Add(noBookings);
            stack.Children.Add(CreateList("BookingList", CreateBookingItemTemplate()));

            var newBooking = new Button { Text = "New booking", TextColor = Color.White, BackgroundColor = (Color)Application.Current.Resources["Primary"], Margin = new Thickness(0, 12, 0, 0) };
            newBooking.SetBinding(Button.CommandProperty, "OnNewBookingTapped");
            stack.Children.Add(newBooking);

            Content = new ScrollView { Content = stack };
        }

        private DataTemplate CreateBookingItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var row = new StackLayout { Padding = new Thickness(0, 6, 0, 6), Spacing = 2 };
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnBookingSelected", source: ThisPage));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                row.GestureRecognizers.Add(tap);

                var tenant = new Label { FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["Grey-Dark-1"] };
                tenant.SetBinding(Label.TextProperty, "TenantName");
                row.Children.Add(tenant);

                var line = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4 };
                foreach (var path in new[] { "TimeFrom", null, "TimeTo", "Status" })
                {
                    var label = new Label { Text = path == null ? "-" : null, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = (Color)Application.Current.Resources["Grey-Mid-1"] };
                    if (path == "Status")
                    {
                        label.HorizontalOptions = LayoutOptions.EndAndExpand;
                        label.SetBinding(Label.TextProperty, path);
                    }
                    else if (path != null)
                        label.SetBinding(Label.TextProperty, new Binding(path, converter: FindConverter("TimeSpanToTimeConverter")));
                    line.Children.Add(label);
                }
                row.Children.Add(line);
                return new ViewCell { View = row };
            });
        }

        private static Label CreateCaption(string text)
        {
            return new Label { Text = text, Margin = new Thickness(0, 8, 0, 0), FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["Grey-Mid-1"] };
        }

        private static NestedListView CreateList(string itemsPath, DataTemplate template)
        {
            var list = new NestedListView { HasUnevenRows = true, SelectionMode = ListViewSelectionMode.None, SeparatorVisibility = SeparatorVisibility.None, ItemTemplate = template };
            list.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            return list;
        }
    }
}
