/*
 * Builds the row template for a list of buildings, where each row shows a check-box image and a
 * description. Tapping a row runs the page view model's OnBuildingSelected command with that row's
 * item. The check-box icon comes from IsSelected through a converter that FindConverter looks up
 * by resource key.
 */
using Xamarin.Forms;

namespace PriviNix
{
    public partial class BookingCalendarPage : ContentPage
    {
        private DataTemplate CreateBuildingItemTemplate()
        {
            return new DataTemplate(() =>
            {
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.NumberOfTapsRequired = 1;
                // The source is the page itself, so the command is read from the page's
                // BindingContext rather than from the row's item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnBuildingSelected", source: this));
                // "." passes the whole bound item of the row as the command parameter.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                Image checkBoxImage = new Image();
                checkBoxImage.SetBinding(Image.SourceProperty, new Binding("IsSelected", converter: FindConverter("BoolToCheckBoxIconSource")));

                Label descriptionLabel = new Label();
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("BuildingDescription"));
                descriptionLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                descriptionLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                StackLayout stackLayout = new StackLayout();
                stackLayout.Orientation = StackOrientation.Horizontal;
                stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                stackLayout.Padding = new Thickness(0.0, 6.0, 0.0, 6.0);
                // The recognizer sits on the row layout, so a tap on either the image or the label
                // triggers the same command.
                stackLayout.GestureRecognizers.Add(tapGestureRecognizer);
                stackLayout.Children.Add(checkBoxImage);
                stackLayout.Children.Add(descriptionLabel);

                ViewCell viewCell = new ViewCell();
                viewCell.View = stackLayout;
                return viewCell;
            });
        }

        /// <summary>
        /// Searches the page's resources first, then the application's. It returns null when the
        /// key is absent, or when the value found is not an IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as IValueConverter;
            }
            return null;
        }
    }
}
