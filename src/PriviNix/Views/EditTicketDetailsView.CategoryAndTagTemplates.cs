/*
 * Builds the row templates for category and tag check lists, where each row shows a checkbox image
 * and a name from its item. A tap runs a command taken from this view's binding context and passes
 * in the tapped item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PriviNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTicketDetailsView : ContentView
    {

        /// <summary>
        /// This is expression-bodied, so each read returns a new DataTemplate and not a cached one.
        /// </summary>
        public DataTemplate CategoryItemTemplate => CreateCheckItemTemplate("BindingContext.OnCategoryTapped", "CategoryName");

        public DataTemplate TagItemTemplate => CreateCheckItemTemplate("BindingContext.OnTagTapped", "TagName");

        DataTemplate CreateCheckItemTemplate(string commandPath, string textPath)
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // With the source set to this view, the path resolves against the view's
                // BindingContext instead of the row item that the cell inherits.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
                // The "." path passes the tapped row's own item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var checkBoxImage = new Image();
                checkBoxImage.SetBinding(Image.SourceProperty, "CheckBoxImage");

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                nameLabel.SetBinding(Label.TextProperty, textPath);

                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0, 12, 0, 0)
                };
                // The gesture sits on the whole row, so tapping either the image or the label
                // fires it.
                layout.GestureRecognizers.Add(tapGesture);
                layout.Children.Add(checkBoxImage);
                layout.Children.Add(nameLabel);

                return new ViewCell { View = layout };
            });
        }
    }
}
