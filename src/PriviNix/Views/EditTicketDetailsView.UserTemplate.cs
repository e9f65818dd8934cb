/*
 * Builds the row template for a user list: each row shows a bound check-box image beside a
 * tail-truncated full name, and a tap anywhere on the row sends that row's item to the view's
 * OnUserTapped command.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTicketDetailsView : ContentView
    {
        internal DataTemplate CreateUserCellTemplate()
        {
            // The factory runs once per realized cell, so every row gets its own layout, gesture
            // and bindings.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0, 12, 0, 0)
                };

                var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // With this view as the source, the command is resolved from the view's own
                // binding context rather than from the row's item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnUserTapped", source: this));
                // The "." path passes the row's whole bound item as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                layout.GestureRecognizers.Add(tapGesture);

                var checkBoxImage = new Image();
                checkBoxImage.SetBinding(Image.SourceProperty, new Binding("CheckBoxImage"));
                layout.Children.Add(checkBoxImage);

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("UserFullName"));
                layout.Children.Add(nameLabel);

                return new ViewCell { View = layout };
            });
        }
    }
}
