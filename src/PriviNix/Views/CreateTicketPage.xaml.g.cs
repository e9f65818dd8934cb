using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriviNix {

    public partial class CreateTicketPage : ContentPage {

        private object CreateUserCell() {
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
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ThisView", this);

            Title = "New ticket";
            var stack = new StackLayout { Padding = new Thickness(21, 17), Spacing = 8 };
            stack.Children.Add(new Label { Text = "New ticket", Style = (Style)FindResource("PageTitle") });

            PlainListPage.AddList(stack, "Building", "Buildings", CreateBuildingTemplate());
            PlainListPage.AddList(stack, "Unit", "Units", CreateUnitTemplate());
            PlainListPage.AddList(stack, "Tenant", "Tenants", CreateTenantTemplate());
            PlainListPage.AddList(stack, "Category", "Categories", CreateCategoryItemTemplate());
            PlainListPage.AddList(stack, "Tags", "Tags", CreateTagItemTemplate());
            PlainListPage.AddList(stack, "Assigned", "Users", new DataTemplate(CreateUserCell));

            var description = new Editor { Placeholder = "Description", AutomationId = "Description", AutoSize = EditorAutoSizeOption.TextChanges, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor)) };
            description.SetBinding(Editor.TextProperty, "Description", BindingMode.TwoWay);
            stack.Children.Add(description);

            var workOrderName = new CustomEntry { Placeholder = "Work order name", FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)) };
            workOrderName.SetBinding(Entry.TextProperty, "WorkOrderName", BindingMode.TwoWay);
            stack.Children.Add(workOrderName);

            PlainListPage.AddList(stack, "Attachments", "Attachments", CreateAttachmentTemplate());

            var primary = ResourceColor.Get("Primary");
            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal };
            buttons.Children.Add(PlainListPage.CreateButton("Add photo", "OnAddPhotoTapped", Color.Transparent, primary));
            buttons.Children.Add(PlainListPage.CreateButton("Add video", "OnAddVideoTapped", Color.Transparent, primary));
            stack.Children.Add(buttons);
            stack.Children.Add(PlainListPage.CreateButton("Create", "OnCreateTapped", primary, Color.White));

            Content = new ScrollView { Content = stack };
        }
    }
}
