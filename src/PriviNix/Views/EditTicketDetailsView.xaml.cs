

/*
 * Builds the ticket-edit form in code as a scroll view holding a two-column grid. Even rows pair a
 * grey caption with a value bound to the binding context, and odd rows hold full-width separators.
 * The priority, category, tag and assigned sections each have a tappable header, bound to a
 * command by path, that shows or hides an options panel through a visibility property. The
 * category, tag and user lists get item templates loaded through loader objects that are handed
 * the chain of enclosing elements.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json;
using SkiaSharp;
using PriviNix.Controls;

namespace PriviNix.Views
{
    [XamlFilePath("Views/EditTicketDetailsView.xaml")]
    public partial class EditTicketDetailsView : ContentView
    {
        public EditTicketDetailsView()
        {
            InitializeComponent();
        }
        internal EditTicketDetailsView(FreshMvvm.FreshBasePageModel bindingContext) : this(){
            if(bindingContext != null){
                BindingContext = bindingContext;
            }

            // Only the page-model constructor turns this off; the parameterless one leaves the
            // gesture setting unchanged.
            App.MasterDetailNav.IsGestureEnabled = false;
        }

		private void InitializeComponent()
		{
			var scrollView = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand };
			var stack = new StackLayout { Spacing = 0 };
			var grid = new Grid { Padding = new Thickness(21, 17, 21, 8), RowSpacing = 12 };

			Xamarin.Forms.Internals.INameScope nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("ThisView", this);
			ThisView = this;

			var rowIcon = new RowViewIsExpandedToRowIcon();
			Resources.Add("RowViewIsExpandedToRowIcon", rowIcon);

			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			for (int row = 0; row < 15; row++)
				grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			AddCaption(grid, "Tenant", 0);
			AddSeparator(grid, 1);
			AddCaption(grid, "Address", 2);
			AddSeparator(grid, 3);
			AddCaption(grid, "Priority", 4);
			AddSeparator(grid, 5);
			AddCaption(grid, "Category", 6);
			AddSeparator(grid, 7);
			AddCaption(grid, "Tags", 8);
			AddSeparator(grid, 9);
			AddCaption(grid, "Assigned", 10);
			AddSeparator(grid, 11);
			AddCaption(grid, "Due date", 12);
			AddSeparator(grid, 13);
			AddCaption(grid, "Status", 14);

			// Due date row with its calendar
			var dueDateSection = new StackLayout();
			Grid.SetColumnSpan(dueDateSection, 2);
			Grid.SetRow(dueDateSection, 12);
			var dueDateRow = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand };
			dueDateRow.GestureRecognizers.Add(CreateTap("OnShowDueDateCalendarTapped"));
			dueDateRow.Children.Add(new Label { Text = "DueDate  ", FontSize = SmallFontSize, TextColor = Color.Transparent });
			var dueDateLabel = new Label { FontSize = SmallFontSize, TextColor = GetColor("Grey-Mid-1") };
			dueDateLabel.SetBinding(Label.TextProperty, "DueDate");
			dueDateRow.Children.Add(dueDateLabel);
			var dueDateIcon = new Image { HorizontalOptions = LayoutOptions.EndAndExpand };
			dueDateIcon.SetBinding(Image.SourceProperty, "DueDateRowIcon");
			dueDateRow.Children.Add(dueDateIcon);
			dueDateSection.Children.Add(dueDateRow);
			var calendarHost = new ContentView();
			calendarHost.SetBinding(ContentView.ContentProperty, "DueDateCalendarView");
			dueDateSection.Children.Add(calendarHost);
			grid.Children.Add(dueDateSection);

			AddValue(grid, "Status", 14, null);
			AddValue(grid, "TenantName", 0, LineBreakMode.MiddleTruncation);
			AddValue(grid, "TicketAddress", 2, LineBreakMode.MiddleTruncation);

			// Priority
			var prioritySection = new StackLayout();
			Grid.SetColumn(prioritySection, 1);
			Grid.SetRow(prioritySection, 4);
			prioritySection.Children.Add(CreateOptionsHeader("OnShowPriorityOptionsTapped", "PriorityLabelText", "PriorityLabelTextColor", "PriorityOptionsVisible", rowIcon));
			var priorityOptions = new StackLayout();
			priorityOptions.SetBinding(VisualElement.IsVisibleProperty, "PriorityOptionsVisible");
			priorityOptions.Children.Add(CreateDivider());
			priorityOptions.Children.Add(CreatePriorityOption("low", "LowPriorityRadioIcon", "Low", "Grey-Mid-1"));
			priorityOptions.Children.Add(CreatePriorityOption("medium", "MediumPriorityRadioIcon", "Medium", "Yellow"));
			priorityOptions.Children.Add(CreatePriorityOption("high", "HighPriorityRadioIcon", "High", "Red"));
			prioritySection.Children.Add(priorityOptions);
			grid.Children.Add(prioritySection);

			// Category
			var categorySection = new StackLayout();
			Grid.SetColumn(categorySection, 1);
			Grid.SetRow(categorySection, 6);
			categorySection.Children.Add(CreateOptionsHeader("OnShowCategoryOptionsTapped", "CategoryLabelText", "CategoryLabelColor", "CategoryOptionsVisible", rowIcon));
			var categoryPanel = CreateOptionsPanel("CategoryOptionsVisible", "Categories", out NestedListView categoryList);
			var categoryTemplate = new DataTemplate();
			var categoryLoader = new CategoryItemLoader { root = this };
			categoryLoader.parentValues = new object[] { categoryTemplate, categoryList, categoryPanel, categorySection, grid, stack, scrollView, this };
			((Xamarin.Forms.Internals.IDataTemplate)categoryTemplate).LoadTemplate = categoryLoader.LoadDataTemplate;
			categoryList.ItemTemplate = categoryTemplate;
			categorySection.Children.Add(categoryPanel);
			grid.Children.Add(categorySection);

			// Tags
			var tagSection = new StackLayout();
			Grid.SetColumn(tagSection, 1);
			Grid.SetRow(tagSection, 8);
			tagSection.Children.Add(CreateOptionsHeader("OnShowTagOptionsTapped", "TagLabelText", "TagLabelColor", "TagOptionsVisible", rowIcon));
			var tagPanel = CreateOptionsPanel("TagOptionsVisible", "Tags", out NestedListView tagList);
			var tagTemplate = new DataTemplate();
			var tagLoader = new TagItemLoader { root = this };
			tagLoader.parentValues = new object[] { tagTemplate, tagList, tagPanel, tagSection, grid, stack, scrollView, this };
			((Xamarin.Forms.Internals.IDataTemplate)tagTemplate).LoadTemplate = tagLoader.LoadDataTemplate;
			tagList.ItemTemplate = tagTemplate;
			tagSection.Children.Add(tagPanel);
			grid.Children.Add(tagSection);

			// Assigned users
			var assignedSection = new StackLayout();
			Grid.SetColumn(assignedSection, 1);
			Grid.SetRow(assignedSection, 10);
			assignedSection.Children.Add(CreateOptionsHeader("OnShowAssignedOptionsTapped", "AssignedLabelText", null, "AssignedOptionsVisible", rowIcon));
			var userPanel = CreateOptionsPanel("AssignedOptionsVisible", "Users", out NestedListView userList);
			var userTemplate = new DataTemplate();
			var userLoader = new UserItemLoader { root = this };
			userLoader.parentValues = new object[] { userTemplate, userList, userPanel, assignedSection, grid, stack, scrollView, this };
			((Xamarin.Forms.Internals.IDataTemplate)userTemplate).LoadTemplate = userLoader.LoadDataTemplate;
			userList.ItemTemplate = userTemplate;
			assignedSection.Children.Add(userPanel);
			grid.Children.Add(assignedSection);

			stack.Children.Add(grid);
			scrollView.Content = stack;
			Content = scrollView;
		}

		private static double SmallFontSize => Device.GetNamedSize(NamedSize.Small, typeof(Label));

		private static Color GetColor(string key)
		{
			// A missing key, or a resource that is not a Color, throws here.
			return (Color)Application.Current.Resources[key];
		}

		private static void AddCaption(Grid grid, string text, int row)
		{
			var label = new Label { Text = text, FontSize = SmallFontSize, TextColor = GetColor("Grey-Light-1") };
			Grid.SetColumn(label, 0);
			Grid.SetRow(label, row);
			grid.Children.Add(label);
		}

		private static void AddSeparator(Grid grid, int row)
		{
			var separator = new BoxView
			{
				HeightRequest = 1,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = GetColor("Grey-Light-2")
			};
			Grid.SetRow(separator, row);
			Grid.SetColumnSpan(separator, 2);
			grid.Children.Add(separator);
		}

		private static void AddValue(Grid grid, string path, int row, LineBreakMode? lineBreakMode)
		{
			var label = new Label();
			label.SetBinding(Label.TextProperty, path);
			if (lineBreakMode.HasValue)
				label.LineBreakMode = lineBreakMode.Value;
			label.FontSize = SmallFontSize;
			Grid.SetColumn(label, 1);
			Grid.SetRow(label, row);
			label.TextColor = GetColor("Grey-Mid-1");
			grid.Children.Add(label);
		}

		private static BoxView CreateDivider()
		{
			return new BoxView { HeightRequest = 1, BackgroundColor = GetColor("Grey-Light-2") };
		}

		private static TapGestureRecognizer CreateTap(string commandPath, object parameter = null)
		{
			var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
			if (parameter != null)
				tap.CommandParameter = parameter;
			return tap;
		}

		private static StackLayout CreateOptionsHeader(string tapCommand, string textPath, string textColorPath, string expandedPath, IValueConverter rowIcon)
		{
			var header = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand };
			header.GestureRecognizers.Add(CreateTap(tapCommand));
			var label = new Label { LineBreakMode = LineBreakMode.TailTruncation, FontSize = SmallFontSize };
			label.SetBinding(Label.TextProperty, textPath);
			// With no colour path, as for Assigned, a fixed grey is used instead.
			if (textColorPath != null)
				label.SetBinding(Label.TextColorProperty, textColorPath);
			else
				label.TextColor = GetColor("Grey-Mid-1");
			header.Children.Add(label);
			var icon = new Image { HorizontalOptions = LayoutOptions.EndAndExpand };
			// The converter turns the expanded flag into the header's icon.
			icon.SetBinding(Image.SourceProperty, new Binding(expandedPath, converter: rowIcon));
			header.Children.Add(icon);
			return header;
		}

		private static StackLayout CreateOptionsPanel(string visiblePath, string itemsPath, out NestedListView list)
		{
			var panel = new StackLayout();
			panel.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
			panel.Children.Add(CreateDivider());
			list = new NestedListView(ListViewCachingStrategy.RecycleElement)
			{
				VerticalOptions = LayoutOptions.Start,
				SeparatorVisibility = SeparatorVisibility.None,
				SelectionMode = ListViewSelectionMode.None,
				HeightRequest = 125
			};
			list.SetBinding(ListView.ItemsSourceProperty, itemsPath);
			panel.Children.Add(list);
			return panel;
		}

		private static StackLayout CreatePriorityOption(string priority, string iconPath, string text, string colorKey)
		{
			var option = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 8, 0, 8) };
			// The priority string ("low", "medium" or "high") is passed as the command parameter,
			// so one command serves all three options.
			option.GestureRecognizers.Add(CreateTap("OnSwitchPriorityTapped", priority));
			var icon = new Image();
			icon.SetBinding(Image.SourceProperty, iconPath);
			option.Children.Add(icon);
			option.Children.Add(new Label { Text = text, TextColor = GetColor(colorKey) });
			return option;
		}
	}
}
