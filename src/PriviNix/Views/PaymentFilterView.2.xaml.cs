using Xamarin.Forms;
using MGDataAccessLibrary.Models;

namespace PriviNix.Views
{
    public partial class PaymentFilterView : ContentView
    {
        private DataTemplate CreateBuildingItemTemplate()
        {
            return new DataTemplate(() => CreateCheckItemCell("BindingContext.OnBuildingTapped", "BuildingShortAddress", false));
        }

        private DataTemplate CreateUnitItemTemplate()
        {
            return new DataTemplate(() => CreateCheckItemCell("BindingContext.OnUnitTapped", "UnitName", true));
        }

        private ViewCell CreateCheckItemCell(string commandPath, string textPath, bool fillVertically)
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 6, 0, 6)
            };
            if (fillVertically)
                layout.VerticalOptions = LayoutOptions.FillAndExpand;

            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            layout.GestureRecognizers.Add(tap);

            var image = new Image();
            image.SetBinding(Image.SourceProperty, new Binding("CheckBoxImage"));
            layout.Children.Add(image);

            var label = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            label.SetBinding(Label.TextProperty, new Binding(textPath));
            layout.Children.Add(label);

            return new ViewCell { View = layout };
        }
	}
}
