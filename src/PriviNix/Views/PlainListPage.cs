using Xamarin.Forms;

namespace PriviNix
{
    public class PlainListPage : ContentPage
    {
        protected readonly StackLayout Buttons = new StackLayout { Orientation = StackOrientation.Horizontal };
        protected readonly StackLayout Body = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

        public PlainListPage(string title, string itemsPath, string tapCommand, params string[] lines)
        {
            Title = title;
            NavigationPage.SetHasNavigationBar(this, false);
            var list = new ListView { HasUnevenRows = true, SelectionMode = ListViewSelectionMode.None, SeparatorVisibility = SeparatorVisibility.None };
            list.ItemTemplate = new DataTemplate(() =>
            {
                var row = new StackLayout { Padding = new Thickness(12, 6) };
                foreach (var line in lines)
                {
                    var parts = line.Split('|');
                    var label = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                    label.SetBinding(Label.TextProperty, new Binding(parts[0], stringFormat: parts.Length > 1 ? parts[1] : null));
                    row.Children.Add(label);
                }
                if (tapCommand != null)
                {
                    var tap = new TapGestureRecognizer();
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + tapCommand, source: this));
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                    row.GestureRecognizers.Add(tap);
                }
                return new ViewCell { View = row };
            });
            list.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            list.SetBinding(VisualElement.IsVisibleProperty, "ListVisible");
            Body.Children.Add(list);
            Content = new StackLayout
            {
                Children = { new Label { Text = title, Style = (Style)Application.Current.Resources["PageTitle"] }, Buttons, Body }
            };
        }

        protected void AddButton(string text, string command)
        {
            var button = new Button { Text = text, TextColor = (Color)Application.Current.Resources["Primary"], BackgroundColor = Color.Transparent };
            button.SetBinding(Button.CommandProperty, command);
            Buttons.Children.Add(button);
        }

        protected void AddFilter()
        {
            var filterView = new ContentView();
            filterView.SetBinding(ContentView.ContentProperty, "FilterView");
            AddButton("Filter", "OnFilterTapped");
            AddButton("Apply", "OnApplyFilterTapped");
            filterView.SetBinding(VisualElement.IsVisibleProperty, "FilterVisible");
            Body.Children.Insert(0, filterView);
        }
    }
}
