using PriviNix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriviNix
{
    public partial class BookingCalendarPage : ContentPage
    {
        private BookingCalendarPage ThisPage;

        public BookingCalendarPage() => InitializeComponent();

        private void InitializeComponent()
        {
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ThisPage", this);
            ThisPage = this;
            Title = "Calendar";
            BackgroundColor = ResourceColor.Get("Off-White");
            var small = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            var grey = ResourceColor.Get("Grey-Light-1");
            var stack = new StackLayout { Padding = new Thickness(17, 12, 17, 17), Spacing = 8 };
            stack.Children.Add(new Label { Text = "Amenity bookings", Style = (Style)Application.Current.Resources["PageTitle"] });
            PlainListPage.AddList(stack, "Building", "Buildings", CreateBuildingItemTemplate());
            PlainListPage.AddList(stack, "Amenity", "Amenities", CreateAmenityItemTemplate());
            stack.Children.Add(new Label { Text = "Day", FontSize = small, TextColor = grey });
            var calendar = new CalendarView();
            calendar.SetBinding(CalendarView.SelectedDatesProperty, "SelectedDates", BindingMode.TwoWay);
            stack.Children.Add(calendar);
            var bookingsCaption = new Label { FontSize = small, TextColor = grey };
            bookingsCaption.SetBinding(Label.TextProperty, "BookingsCaption");
            stack.Children.Add(bookingsCaption);
            var noBookings = new Label { Text = "No bookings on this day.", FontSize = small, TextColor = grey };
            noBookings.SetBinding(IsVisibleProperty, "NoBookingsVisible");
            stack.Children.Add(noBookings);
            PlainListPage.AddList(stack, null, "BookingList", CreateBookingItemTemplate());
            stack.Children.Add(PlainListPage.CreateButton("New booking", "OnNewBookingTapped", ResourceColor.Get("Primary"), Color.White));
            Content = new ScrollView { Content = stack };
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private DataTemplate CreateBookingItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnBookingSelected", source: ThisPage));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                var tenantLabel = new Label { FontAttributes = FontAttributes.Bold, TextColor = ResourceColor.Get("Grey-Dark-1") };
                tenantLabel.SetBinding(Label.TextProperty, "TenantName");
                var small = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                var grey = ResourceColor.Get("Grey-Mid-1");
                var timeConverter = FindConverter("TimeSpanToTimeConverter");
                var fromLabel = new Label { FontSize = small, TextColor = grey };
                fromLabel.SetBinding(Label.TextProperty, new Binding("TimeFrom", converter: timeConverter));
                var toLabel = new Label { FontSize = small, TextColor = grey };
                toLabel.SetBinding(Label.TextProperty, new Binding("TimeTo", converter: timeConverter));
                var statusLabel = new Label { FontSize = small, TextColor = grey, HorizontalOptions = LayoutOptions.EndAndExpand };
                statusLabel.SetBinding(Label.TextProperty, "Status");
                var times = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, Children = { fromLabel, new Label { Text = "-", FontSize = small, TextColor = grey }, toLabel, statusLabel } };
                var row = new StackLayout { Padding = new Thickness(0, 6), Spacing = 2, Children = { tenantLabel, times }, GestureRecognizers = { tap } };
                return new ViewCell { View = row };
            });
        }
    }
}
