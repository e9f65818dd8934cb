using Xamarin.Forms;

namespace PriviNix {

    public partial class CreateTicketPage : ContentPage {

        private object LoadDataTemplate() {
            var cell = new ViewCell();

            var layout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 12, 0, 0)
            };

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.OnUserTapped", source: FindByName("ThisView")));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            layout.GestureRecognizers.Add(tapGesture);

            var checkBoxImage = new Image();
            checkBoxImage.SetBinding(Image.SourceProperty, "CheckBoxImage");
            layout.Children.Add(checkBoxImage);

            var nameLabel = new Label {
                TextColor = (Color)FindResource("Grey-Mid-1"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            nameLabel.SetBinding(Label.TextProperty, "UserFullName");
            layout.Children.Add(nameLabel);

            cell.View = layout;
            return cell;
        }

        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
