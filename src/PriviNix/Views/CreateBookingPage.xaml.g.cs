using Xamarin.Forms;
using static PriviNix.BookingLayout;

namespace PriviNix
{
    public partial class CreateBookingPage : ContentPage
    {
        private global::PriviNix.CreateBookingPage ThisPage;

        public CreateBookingPage() => InitializeComponent();

        private void InitializeComponent()
        {
            ThisPage = this;
            View TimeCaption(string textPath, string tapCommand)
            {
                var caption = Caption(null).Bind(Label.TextProperty, textPath);
                caption.GestureRecognizers.Add(new TapGestureRecognizer().Bind(TapGestureRecognizer.CommandProperty, tapCommand));
                return caption;
            }
            var busy = new ActivityIndicator { Color = ResourceColor.Get("Primary"), HorizontalOptions = LayoutOptions.CenterAndExpand }.Bind(ActivityIndicator.IsRunningProperty, "IsBooking");
            Build(this, "New booking", "New booking",
                Caption("Building"), List("Buildings", CreateBuildingItemTemplate()),
                Caption("Amenity"), List("Amenities", CreateAmenityCellTemplate()),
                Caption("Tenant"), List("Tenants", CreateTenantCellTemplate()),
                Caption("Day"), Calendar(),
                TimeCaption("FromTimeString", "OnFromTimeCaptionTapped"), List("FromTimes", FromTimeTemplate).Bind(IsVisibleProperty, "FromTimesVisible"),
                TimeCaption("ToTimeString", "OnToTimeCaptionTapped"), List("ToTimes", new DataTemplate(LoadDataTemplate)).Bind(IsVisibleProperty, "ToTimesVisible"),
                new Label { FontSize = Small, TextColor = ResourceColor.Get("Red") }.Bind(Label.TextProperty, "Message").Bind(IsVisibleProperty, "MessageVisible"),
                busy.Bind(IsVisibleProperty, "IsBooking"),
                Button("Book", "OnBookTapped", true), Button("Cancel", "OnCancelTapped", false));
        }

        private DataTemplate CreateAmenityCellTemplate() => new DataTemplate(() =>
        {
            var name = new Label { VerticalOptions = LayoutOptions.CenterAndExpand, FontSize = Small }.Bind(Label.TextProperty, "Name");
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 6), Children = { new Image().Bind(Image.SourceProperty, "CheckBoxImage"), name } };
            row.GestureRecognizers.Add(Tap("BindingContext.OnAmenitySelected", ThisPage));
            return new ViewCell { View = row };
        });
    }
}
