/*
 * Supplies the ticket filter page's lifecycle hooks and the list-cell templates for its tag and
 * user lists. Both template properties share one builder that differs only in command path, label
 * text path and padding. Each cell binds its checkbox image and name from its item, and a tap
 * sends that item to a command found on the page's binding context.
 */
using PriviNix.Controls;
using PriviNix.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TicketFilterSelectView : ContentPage
	{
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Reports a screen view on every appearance, using ViewName as the screen identifier.
			DependencyService.Get<GoogleAnalyticsAbstract>().SendView(ViewName);
		}


		private bool _disappearing = false;
		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			_disappearing = true;
		}

		private DataTemplate TagItemTemplate
		{
			get { return CreateSelectionItemTemplate("BindingContext.OnTagTapped", "TagName", new Thickness(0, 6, 0, 6)); }
		}

		private DataTemplate UserItemTemplate
		{
			get { return CreateSelectionItemTemplate("BindingContext.OnUserTapped", "UserFullName", new Thickness(0, 12, 0, 0)); }
		}

		private DataTemplate CreateSelectionItemTemplate(string commandPath, string textPath, Thickness padding)
		{
			return new DataTemplate(() =>
			{
				var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				// The page itself is the binding source, so the path resolves against the page's
				// BindingContext instead of the cell's item.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
				// The "." path passes the tapped cell's own item as the command parameter.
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

				var itemLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Padding = padding
				};
				itemLayout.GestureRecognizers.Add(tapGesture);
				itemLayout.Children.Add(checkBoxImage);
				itemLayout.Children.Add(nameLabel);

				return new ViewCell { View = itemLayout };
			});
		}
	}
}
