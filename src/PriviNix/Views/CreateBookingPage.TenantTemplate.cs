
/*
 * Builds the row template for a tenant list, where each row shows a checkbox image bound to the
 * item's IsSelected and a label bound to FullName. Tapping anywhere on a row runs the page
 * context's OnTenantTapped command with that row's item. Resources come from the page first and
 * from the application otherwise.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreateBookingPage : ContentPage
	{
		DataTemplate CreateTenantCellTemplate()
		{
			return new DataTemplate(() =>
			{
				var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				// Binding to the page with source: this reaches the page's command, while the "."
				// parameter passes the row's own item.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTenantTapped", source: this));
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

				// InputTransparent lets taps pass through to the row's gesture recognizer.
				var checkBoxImage = new Image { InputTransparent = true };
				checkBoxImage.SetBinding(Image.SourceProperty, new Binding("IsSelected", converter: (IValueConverter)LookupResource("BoolToCheckBoxIconSource")));

				var nameLabel = new Label
				{
					InputTransparent = true,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.TailTruncation,
					TextColor = (Color)LookupResource("Primary"),
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
				};
				nameLabel.SetBinding(Label.TextProperty, "FullName");

				var row = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(0, 6, 0, 6)
				};
				row.GestureRecognizers.Add(tapGesture);
				row.Children.Add(checkBoxImage);
				row.Children.Add(nameLabel);

				return new ViewCell { View = row };
			});
		}

		object LookupResource(string key)
		{
			// Page-level entries win; a key missing there falls back to the application
			// dictionary.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
