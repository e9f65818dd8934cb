/*
 * Builds list-row templates for picking units and tenants, each row a check box image beside a
 * name, where a tap runs a command from the view model behind the page element ThisView with the
 * row's item as parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreateTicketPage : ContentPage
	{
		internal DataTemplate CreateUnitTemplate()
		{
			return new DataTemplate(() => CreateCheckItemCell("BindingContext.OnUnitTapped", "UnitName"));
		}

		internal DataTemplate CreateTenantTemplate()
		{
			return new DataTemplate(() => CreateCheckItemCell("BindingContext.OnTenantTapped", "FullName"));
		}

		ViewCell CreateCheckItemCell(string commandPath, string textPath)
		{
			var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			// Resolved against ThisView rather than the row, whose binding context is the list
			// item.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: FindByName("ThisView")));
			// "." passes the whole row item to the command.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

			var checkBoxImage = new Image();
			// The item's CheckBoxImage value, not the tap itself, sets the checked look.
			checkBoxImage.SetBinding(Image.SourceProperty, "CheckBoxImage");

			var nameLabel = new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			nameLabel.SetBinding(Label.TextProperty, textPath);

			var rowLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0, 12, 0, 0)
			};
			// On the row, so taps on either the image or the label fire it.
			rowLayout.GestureRecognizers.Add(tapGesture);
			rowLayout.Children.Add(checkBoxImage);
			rowLayout.Children.Add(nameLabel);

			return new ViewCell { View = rowLayout };
		}
	}
}
