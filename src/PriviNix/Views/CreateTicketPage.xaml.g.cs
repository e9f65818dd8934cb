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

        private void InitializeComponent() {
            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ThisView", this);

            Title = "New ticket";
            var stack = new StackLayout { Padding = new Thickness(21, 17), Spacing = 8 };
            stack.Children.Add(new Label { Text = "New ticket", Style = (Style)FindResource("PageTitle") });

            AddList(stack, "Building", "Buildings", CreateBuildingTemplate());
            AddList(stack, "Unit", "Units", CreateUnitTemplate());
            AddList(stack, "Tenant", "Tenants", CreateTenantTemplate());
            AddList(stack, "Category", "Categories", CreateCategoryItemTemplate());
            AddList(stack, "Tags", "Tags", CreateTagItemTemplate());
            AddList(stack, "Assigned", "Users", new DataTemplate(LoadDataTemplate));

            var description = new Editor { Placeholder = "Description", AutomationId = "Description", AutoSize = EditorAutoSizeOption.TextChanges, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor)) };
            description.SetBinding(Editor.TextProperty, "Description", BindingMode.TwoWay);
            stack.Children.Add(description);

            var workOrderName = new CustomEntry { Placeholder = "Work order name", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)) };
            workOrderName.SetBinding(Entry.TextProperty, "WorkOrderName", BindingMode.TwoWay);
            stack.Children.Add(workOrderName);

            AddList(stack, "Attachments", "Attachments", CreateAttachmentTemplate());

            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal };
            buttons.Children.Add(CreateButton("Add photo", "OnAddPhotoTapped", Color.Transparent, (Color)FindResource("Primary")));
            buttons.Children.Add(CreateButton("Add video", "OnAddVideoTapped", Color.Transparent, (Color)FindResource("Primary")));
            stack.Children.Add(buttons);
            stack.Children.Add(CreateButton("Create", "OnCreateTapped", (Color)FindResource("Primary"), Color.White));

            Content = new ScrollView { Content = stack };
        }

        private void AddList(StackLayout stack, string caption, string itemsPath, DataTemplate template) {
            stack.Children.Add(new Label {
                Text = caption,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = (Color)FindResource("Grey-Light-1")
            });
            var list = new PriviNix.Controls.NestedListView {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                ItemTemplate = template
            };
            list.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            stack.Children.Add(list);
        }

        private Button CreateButton(string text, string commandPath, Color background, Color textColor) {
            var button = new Button { Text = text, BackgroundColor = background, TextColor = textColor };
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }
    }
}
