/*
 * Builds, in code, the list-row templates for a ticket-creation page: an attachment row shows the
 * name and a tappable "x", and a building row shows a checkbox image and a short address. Each
 * row's tap is bound to a command on the page's own BindingContext and passes the row's item as
 * the parameter.
 */
using FreshMvvm;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Services;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace PriviNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateTicketPage : ContentPage
	{
		public CreateTicketPage()
		{
			InitializeComponent();
		}

		private DataTemplate CreateAttachmentTemplate()
		{
			return new DataTemplate(() =>
			{
				var nameLabel = new Label
				{
					VerticalOptions = LayoutOptions.StartAndExpand,
					FontSize = 14,
					TextColor = Color.FromHex("#318BFA")
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");

				var removeTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				// The source is the page, not the row, because the row's BindingContext is the
				// attachment item. The path then reaches the command through the page's
				// BindingContext.
				removeTap.SetBinding(TapGestureRecognizer.CommandProperty,
					new Binding("BindingContext.OnRemoveAttachmentTapped", source: this));
				// The "." path passes the whole bound item, so the command receives the attachment
				// that belongs to this row.
				removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

				var removeLabel = new Label
				{
					Text = "x",
					TextColor = Color.FromHex("#37474F"),
					FontSize = 14,
					WidthRequest = 20,
					HorizontalTextAlignment = TextAlignment.Center
				};
				removeLabel.GestureRecognizers.Add(removeTap);

				var layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(0, 0, 0, 0),
					Margin = new Thickness(0, 0, 0, 6),
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				layout.Children.Add(nameLabel);
				layout.Children.Add(removeLabel);

				return new ViewCell { View = layout };
			});
		}

		private DataTemplate CreateBuildingTemplate()
		{
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness(0, 6, 0, 6)
				};

				var buildingTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
				buildingTap.SetBinding(TapGestureRecognizer.CommandProperty,
					new Binding("BindingContext.OnBuildingTapped", source: this));
				buildingTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				// The tap sits on the whole row layout, so a tap on the checkbox or on the address
				// fires the same command.
				layout.GestureRecognizers.Add(buildingTap);

				var checkBoxImage = new Image();
				checkBoxImage.SetBinding(Image.SourceProperty, "CheckBoxImage");
				layout.Children.Add(checkBoxImage);

				var addressLabel = new Label
				{
					VerticalOptions = LayoutOptions.CenterAndExpand,
					LineBreakMode = LineBreakMode.TailTruncation,
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
				};
				addressLabel.SetBinding(Label.TextProperty, "BuildingShortAddress");
				layout.Children.Add(addressLabel);

				return new ViewCell { View = layout };
			});
		}
	}
}
