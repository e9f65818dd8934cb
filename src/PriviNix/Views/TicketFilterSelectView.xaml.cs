/*
 * Builds the filter page from its XAML and supplies two list-row templates, one for buildings and
 * one for categories. Each row shows a checkbox image bound to the item's CheckBoxImage beside a
 * tail-truncated small label. Tapping the row runs a command read from the page's own
 * BindingContext, with the tapped item as its parameter. __InitComponentRuntime must run before
 * ThisPage is used.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace PriviNix
{
    public partial class TicketFilterSelectView : ContentPage
    {
        /// <summary>
        /// Null until __InitComponentRuntime fills it from the XAML element named "ThisPage"; the
        /// cast throws if that element is not a ContentPage.
        /// </summary>
        private ContentPage ThisPage;

        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::PriviNix.TicketFilterSelectView));
            // This lookup only works after LoadFromXaml has built the element tree, so the order
            // matters.
            ThisPage = (global::Xamarin.Forms.ContentPage)this.FindByName("ThisPage");
        }

        private DataTemplate CreateBuildingItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // With the page as source, the path reaches the page's view model rather than the
                // row's item, so all rows share one command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnBuildingTapped", source: this));
                // "." binds the row's own data item, so the command receives the tapped building.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var checkBoxImage = new Image();
                checkBoxImage.SetBinding(Image.SourceProperty, new Binding("CheckBoxImage"));

                var addressLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                addressLabel.SetBinding(Label.TextProperty, new Binding("BuildingShortAddress"));

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0, 12, 0, 0)
                };
                // The recognizer sits on the whole row, so the tap area spans both the image and
                // the label.
                row.GestureRecognizers.Add(tapGesture);
                row.Children.Add(checkBoxImage);
                row.Children.Add(addressLabel);

                return new ViewCell { View = row };
            });
        }

        private DataTemplate CreateCategoryItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(0, 6, 0, 6) };
                // The Auto column fits the checkbox image, and the star column gives the label the
                // remaining width, so long names truncate instead of widening the row.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // Same pattern as the building rows, but it invokes OnCategoryTapped with the
                // tapped category.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnCategoryTapped", source: this));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                var checkBoxImage = new Image();
                Grid.SetColumn(checkBoxImage, 0);
                checkBoxImage.SetBinding(Image.SourceProperty, new Binding("CheckBoxImage"));
                grid.Children.Add(checkBoxImage);

                var categoryLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                Grid.SetColumn(categoryLabel, 1);
                categoryLabel.SetBinding(Label.TextProperty, new Binding("CategoryName"));
                grid.Children.Add(categoryLabel);

                return new ViewCell { View = grid };
            });
        }
    }
}
