/*
 * Builds the building list's row template, where each row shows a checkbox icon and a description
 * and a single tap passes that row's item to the page's OnBuildingSelected command.
 */
using Xamarin.Forms;

namespace PriviNix
{
	public partial class CreateBookingPage : ContentPage
	{
		DataTemplate CreateBuildingItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var stack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(0, 6, 0, 6)
				};

				var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				// The source is the page itself, so the command is found on the page's
				// BindingContext rather than on the row's own item.
				tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnBuildingSelected", source: this));
				// The path "." passes the whole row item as the parameter.
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				stack.GestureRecognizers.Add(tap);

				var checkBoxIcon = new Image();
				checkBoxIcon.SetBinding(Image.SourceProperty, new Binding("IsSelected", converter: (IValueConverter)FindResource("BoolToCheckBoxIconSource")));
				stack.Children.Add(checkBoxIcon);

				var description = new Label
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.TailTruncation,
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
				};
				description.SetBinding(Label.TextProperty, new Binding("BuildingDescription"));
				stack.Children.Add(description);

				return new ViewCell { View = stack };
			});
		}

	}
}
