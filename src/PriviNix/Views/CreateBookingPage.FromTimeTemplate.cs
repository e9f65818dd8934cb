/*
 * Builds in code the list cell for picking a start time. A label shows each item's Time and is
 * coloured by its IsAvailable. The label sits in a bordered frame, and tapping the frame hands the
 * item to the page's view model. Converters and colours are looked up first in the page's
 * resources and then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using System.Runtime.CompilerServices;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml.Diagnostics;

namespace PriviNix
{
    [global::Xamarin.Forms.Xaml.XamlFilePath("Views/CreateBookingPage.xaml")]
    public partial class CreateBookingPage : global::Xamarin.Forms.ContentPage
    {
        // Cell template for the list of selectable start times.
        private DataTemplate FromTimeTemplate => new DataTemplate(CreateFromTimeCell);

        private ViewCell CreateFromTimeCell()
        {
            var timeLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            timeLabel.SetBinding(Label.TextProperty,
                new Binding("Time", converter: (IValueConverter)FindResource("TimeSpanToTimeConverter")));
            timeLabel.SetBinding(Label.TextColorProperty,
                new Binding("IsAvailable", converter: (IValueConverter)FindResource("EnabledStateToTextColorConverter")));

            var layout = new StackLayout();
            layout.Children.Add(timeLabel);

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The source is the page, so the path reaches the page's BindingContext (the view
            // model) instead of the cell's own list item.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.OnFromTimeSelected", source: this));
            // The "." path passes the whole list item as the command parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var frame = new Frame
            {
                Padding = new Thickness(4, 6, 0, 6),
                CornerRadius = 0f,
                BorderColor = (Color)FindResource("Grey-Light-2"),
                BackgroundColor = (Color)FindResource("Off-White"),
                Content = layout
            };
            frame.GestureRecognizers.Add(tapGesture);

            return new ViewCell { View = frame };
        }

        /// <summary>
        /// A key found on the page shadows the same key on the application. The method returns null
        /// when neither has it.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
