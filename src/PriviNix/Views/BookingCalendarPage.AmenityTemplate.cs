/*
 * Builds the data template for amenity rows: each row is a ViewCell with a check icon bound to the
 * item's IsSelected and a label bound to its Name, and a tap anywhere on the row runs the
 * OnAmenitySelected command from the page's binding context, passing the tapped amenity.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    public partial class BookingCalendarPage : ContentPage
    {
        DataTemplate CreateAmenityItemTemplate ()
        {
            // The factory lambda runs for each created cell, so every row gets its own grid,
            // controls and tap recognizer.
            return new DataTemplate (() => {
                var grid = new Grid {
                    Padding = new Thickness (0, 6, 0, 6),
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // The source is ThisPage because the row's own context is the amenity item, which
                // has no such command.
                tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.OnAmenitySelected", source: ThisPage));
                // The path "." passes the whole bound item as the parameter.
                tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
                grid.GestureRecognizers.Add (tap);

                var checkBox = new Image ();
                Grid.SetColumn (checkBox, 0);
                checkBox.SetBinding (Image.SourceProperty, new Binding ("IsSelected", converter: FindConverter ("BoolToCheckBoxIconSource")));
                grid.Children.Add (checkBox);

                var nameLabel = new Label {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label))
                };
                Grid.SetColumn (nameLabel, 1);
                nameLabel.SetBinding (Label.TextProperty, "Name");
                grid.Children.Add (nameLabel);

                return new ViewCell { View = grid };
            });
        }

    }
}
