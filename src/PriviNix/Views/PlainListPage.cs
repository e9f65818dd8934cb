/*
 * Builds simple list pages in code. The constructor takes a title, the binding path of the items,
 * an optional command name, and row specs of the form "path" or "path|format". Each row becomes a
 * stack of small labels bound to the item. Subclasses add buttons to the Buttons row and a filter
 * slot at the top of Body. AddList and CreateButton are static helpers for other views.
 */
using Xamarin.Forms;

namespace PriviNix
{
    public class PlainListPage : ContentPage
    {
        /// <summary>
        /// A horizontal row between the title and Body.
        /// </summary>
        protected readonly StackLayout Buttons = new StackLayout { Orientation = StackOrientation.Horizontal };
        protected readonly StackLayout Body = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

        public PlainListPage(string title, string itemsPath, string tapCommand, params string[] lines)
        {
            Title = title;
            // Hides the navigation bar; the title is shown as a label in the content instead.
            NavigationPage.SetHasNavigationBar(this, false);
            var list = new ListView { HasUnevenRows = true, SelectionMode = ListViewSelectionMode.None, SeparatorVisibility = SeparatorVisibility.None };
            list.ItemTemplate = new DataTemplate(() =>
            {
                var row = new StackLayout { Padding = new Thickness(12, 6) };
                foreach (var line in lines)
                {
                    // "Amount|${0:N2}" splits into path "Amount" and format "${0:N2}". Without a
                    // bar no format is applied. Text after a second bar is dropped.
                    var parts = line.Split('|');
                    var label = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                    label.SetBinding(Label.TextProperty, new Binding(parts[0], stringFormat: parts.Length > 1 ? parts[1] : null));
                    row.Children.Add(label);
                }
                if (tapCommand != null)
                {
                    var tap = new TapGestureRecognizer();
                    // The row's binding context is the item, so the command is looked up on the
                    // page's BindingContext: "OnTicketTapped" becomes
                    // "BindingContext.OnTicketTapped".
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext." + tapCommand, source: this));
                    // "." passes the row's item itself as the parameter.
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                    row.GestureRecognizers.Add(tap);
                }
                return new ViewCell { View = row };
            });
            list.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            // If the model has no ListVisible property, the binding sets nothing and the list
            // stays visible.
            list.SetBinding(VisualElement.IsVisibleProperty, "ListVisible");
            Body.Children.Add(list);
            Content = new StackLayout
            {
                Children = { new Label { Text = title, Style = (Style)Application.Current.Resources["PageTitle"] }, Buttons, Body }
            };
        }

        protected void AddButton(string text, string command)
        {
            // A transparent button with text in the Primary color.
            Buttons.Children.Add(CreateButton(text, command, Color.Transparent, ResourceColor.Get("Primary")));
        }

        /// <summary>
        /// The caption is optional. The list is returned so callers can set it up further.
        /// </summary>
        internal static ListView AddList(StackLayout stack, string caption, string itemsPath, DataTemplate template)
        {
            if (caption != null)
                stack.Children.Add(new Label { Text = caption, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = ResourceColor.Get("Grey-Light-1") });
            var list = new PriviNix.Controls.NestedListView { HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None, SelectionMode = ListViewSelectionMode.None, ItemTemplate = template };
            list.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            stack.Children.Add(list);
            return list;
        }

        internal static Button CreateButton(string text, string commandPath, Color background, Color textColor)
        {
            var button = new Button { Text = text, BackgroundColor = background, TextColor = textColor };
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }

        /// <summary>
        /// Swapping the model's FilterView swaps the content shown here. The slot goes first in
        /// Body, above the list, and shows only when FilterVisible is true.
        /// </summary>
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
