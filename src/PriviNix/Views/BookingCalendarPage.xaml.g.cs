using PriviNix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriviNix
{
    static class BookingLayout
    {
        public static double Small => Device.GetNamedSize(NamedSize.Small, typeof(Label));

        public static void Build(ContentPage page, string title, string heading, params View[] views)
        {
            var nameScope = new NameScope();
            NameScope.SetNameScope(page, nameScope);
            nameScope.RegisterName("ThisPage", page);
            page.Title = title;
            page.BackgroundColor = ResourceColor.Get("Off-White");
            var stack = new StackLayout { Padding = new Thickness(17, 12, 17, 17), Spacing = 8, Children = { new Label { Text = heading, Style = (Style)Application.Current.Resources["PageTitle"] } } };
            foreach (var view in views)
                stack.Children.Add(view);
            page.Content = new ScrollView { Content = stack };
            NavigationPage.SetHasNavigationBar(page, false);
        }

        public static T Bind<T>(this T view, BindableProperty property, string path, BindingMode mode = BindingMode.Default) where T : BindableObject
        {
            view.SetBinding(property, new Binding(path, mode));
            return view;
        }

        public static Label Caption(string text) => new Label { Text = text, Margin = new Thickness(0, 8, 0, 0), FontSize = Small, FontAttributes = FontAttributes.Bold, TextColor = ResourceColor.Get("Grey-Mid-1") };

        public static View List(string itemsPath, DataTemplate template) =>
            new NestedListView { HasUnevenRows = true, SelectionMode = ListViewSelectionMode.None, SeparatorVisibility = SeparatorVisibility.None, ItemTemplate = template }.Bind(ListView.ItemsSourceProperty, itemsPath);

        public static View Calendar() => new CalendarView { AllowMultipleSelection = false }.Bind(CalendarView.SelectedDatesProperty, "SelectedDates", BindingMode.TwoWay);

        public static View Button(string text, string command, bool primary) => new Button
        {
            Text = text, TextColor = primary ? Color.White : ResourceColor.Get("Primary"), BackgroundColor = primary ? ResourceColor.Get("Primary") : Color.Transparent, Margin = new Thickness(0, primary ? 12 : 0, 0, 0)
        }.Bind(Xamarin.Forms.Button.CommandProperty, command);

        public static TapGestureRecognizer Tap(string command, Element source)
        {
            var tap = new TapGestureRecognizer().Bind(TapGestureRecognizer.CommandParameterProperty, ".");
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(command, source: source));
            return tap;
        }
    }

    public partial class BookingCalendarPage : ContentPage
    {
        private global::PriviNix.BookingCalendarPage ThisPage;

        public BookingCalendarPage() => InitializeComponent();

        private void InitializeComponent()
        {
            ThisPage = this;
            BookingLayout.Build(this, "Calendar", "Amenity bookings",
                BookingLayout.Caption("Building"), BookingLayout.List("Buildings", CreateBuildingItemTemplate()),
                BookingLayout.Caption("Amenity"), BookingLayout.List("Amenities", CreateAmenityItemTemplate()),
                BookingLayout.Caption("Day"), BookingLayout.Calendar(),
                BookingLayout.Caption(null).Bind(Label.TextProperty, "BookingsCaption"),
                new Label { Text = "No bookings on this day.", FontSize = BookingLayout.Small, TextColor = ResourceColor.Get("Grey-Light-1") }.Bind(IsVisibleProperty, "NoBookingsVisible"),
                BookingLayout.List("BookingList", new DataTemplate(() =>
                {
                    var line = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4 };
                    foreach (var path in new[] { "TimeFrom", null, "TimeTo", "Status" })
                    {
                        var label = new Label { Text = path == null ? "-" : null, FontSize = BookingLayout.Small, TextColor = ResourceColor.Get("Grey-Mid-1") };
                        if (path != null)
                            label.SetBinding(Label.TextProperty, new Binding(path, converter: path == "Status" ? null : FindConverter("TimeSpanToTimeConverter")));
                        if (path == "Status")
                            label.HorizontalOptions = LayoutOptions.EndAndExpand;
                        line.Children.Add(label);
                    }
                    var tenant = new Label { FontAttributes = FontAttributes.Bold, TextColor = ResourceColor.Get("Grey-Dark-1") }.Bind(Label.TextProperty, "TenantName");
                    var row = new StackLayout { Padding = new Thickness(0, 6), Spacing = 2, Children = { tenant, line } };
                    row.GestureRecognizers.Add(BookingLayout.Tap("BindingContext.OnBookingSelected", ThisPage));
                    return new ViewCell { View = row };
                })),
                BookingLayout.Button("New booking", "OnNewBookingTapped", true));
        }
    }
}
