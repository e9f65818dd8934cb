/*
 * Builds one tappable view cell that shows an item's time in a framed label and hands that item to
 * a page-level selection command when tapped.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriviNix
{
	public partial class CreateBookingPage : ContentPage
	{
		object CreateToTimeCell ()
		{
			StackLayout stackLayout = new StackLayout ();
			Label label = new Label {
				VerticalOptions = LayoutOptions.CenterAndExpand,
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label))
			};
			// Text colour follows the item's IsAvailable value through a converter that is fetched
			// from application resources each time a cell is built.
			label.SetBinding (Label.TextColorProperty, new Binding ("IsAvailable", BindingMode.Default, (IValueConverter)Application.Current.Resources ["EnabledStateToTextColorConverter"], null, null, null));
			label.SetBinding (Label.TextProperty, new Binding ("Time", BindingMode.Default, (IValueConverter)Application.Current.Resources ["TimeSpanToTimeConverter"], null, null, null));
			stackLayout.Children.Add (label);
			Frame frame = new Frame {
				BackgroundColor = (Color)Application.Current.Resources ["Off-White"],
				BorderColor = (Color)Application.Current.Resources ["Grey-Light-2"],
				CornerRadius = 0f,
				Padding = new Thickness (4, 6, 0, 6),
				Content = stackLayout
			};
			TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer {
				NumberOfTapsRequired = 1
			};
			// The source is the element named ThisPage, so the command comes from the page's
			// binding context rather than from the cell's item.
			tapGestureRecognizer.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.OnToTimeSelected", BindingMode.Default, null, null, null, FindByName ("ThisPage")));
			// The "." path passes the cell's own bound item as the command parameter.
			tapGestureRecognizer.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
			frame.GestureRecognizers.Add (tapGestureRecognizer);
			ViewCell viewCell = new ViewCell {
				View = frame
			};
			// Each cell gets its own fresh name scope.
			NameScope.SetNameScope (viewCell, new NameScope ());
			return viewCell;
		}
	}
}
