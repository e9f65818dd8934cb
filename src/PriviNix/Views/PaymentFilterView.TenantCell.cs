/*
 * Builds a list row for a tenant: a checkbox image and a truncated name label side by side, where
 * tapping the row sends that row's item to a command taken from the binding context of the element
 * named ThisPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaymentFilterView : ContentView
	{
		public PaymentFilterView()
		{
			InitializeComponent();
		}

		private ViewCell CreateTenantCell()
		{
			var tapGesture = new TapGestureRecognizer
			{
				NumberOfTapsRequired = 1
			};
			// The path goes through BindingContext, so the command comes from the named element's
			// context, not from the row's item.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
				new Binding("BindingContext.OnTenantTapped", source: FindByName("ThisPage")));
			// "." passes the row's own binding context as the parameter.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

			var checkBoxImage = new Image();
			checkBoxImage.SetBinding(Image.SourceProperty, "CheckBoxImage");

			var nameLabel = new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			nameLabel.SetBinding(Label.TextProperty, "FullName");

			var rowLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(0, 6, 0, 6)
			};
			rowLayout.GestureRecognizers.Add(tapGesture);
			rowLayout.Children.Add(checkBoxImage);
			rowLayout.Children.Add(nameLabel);

			return new ViewCell
			{
				View = rowLayout
			};
		}
	}
}
