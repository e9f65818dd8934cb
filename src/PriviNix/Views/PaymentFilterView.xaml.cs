/*
 * Builds a payment filter panel in code: a keyword search box, then date, buildings, units,
 * tenants, status and amount sections separated by thin rules, all inside a scroll view. Values,
 * visibility flags and tap commands are bound by path to the inherited BindingContext, so the view
 * itself keeps no filter state. Tapping a section sends a section name to an expand command, and
 * bound expanded flags show the calendar, lists or status options. Small static factories build
 * the repeated taps, labels, chevrons and separators, and each list gets its item template from a
 * loader object given the list's chain of parent elements.
 */
using Xamarin.Forms;
using PriviNix.Controls;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using MGDataAccessLibrary.Models;

namespace PriviNix.Views
{
    public partial class PaymentFilterView : ContentView
    {

        /// <summary>
        /// The single converter instance is added to Resources and shared by every section title.
        /// Each list's ItemTemplate is set only after the scroll view exists, because its loader's
        /// parentValues include the scroll view and every container above the list.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("ThisPage", this);
            if (StyleId == null)
                StyleId = "ThisPage";
            ThisPage = this;

            var filterFieldStringToColor = new FilterFieldStringToColor();
            Resources.Add("FilterFieldStringToColor", filterFieldStringToColor);

            var filterStack = new StackLayout { Padding = new Thickness(21, 17, 21, 17), Spacing = 0 };

            // Keyword search
            var searchStack = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(0, 6) };
            searchStack.Children.Add(new Image { Source = "search_grey" });
            var searchEntry = new CustomEntry
            {
                Placeholder = "Search...",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            searchEntry.SetBinding(Entry.TextProperty, "FilterKeywords");
            searchStack.Children.Add(searchEntry);
            filterStack.Children.Add(searchStack);

            var firstSeparator = CreateSeparator();
            firstSeparator.VerticalOptions = LayoutOptions.Start;
            filterStack.Children.Add(firstSeparator);

            // Date range
            var dateGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(0), RowSpacing = 0 };
            AddColumns(dateGrid, 1, 3, 0.5);
            dateGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            dateGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var dateTitleStack = new StackLayout { Padding = new Thickness(0, 17) };
            dateTitleStack.GestureRecognizers.Add(CreateTap("OnExpandFilterTapped", "DueDates"));
            var dateTitle = CreateFieldLabel("Date", "SelectedDateRangeString", filterFieldStringToColor);
            dateTitle.VerticalOptions = LayoutOptions.EndAndExpand;
            dateTitleStack.Children.Add(dateTitle);
            dateGrid.Children.Add(dateTitleStack, 0, 0);

            var calendarGrid = new Grid();
            calendarGrid.SetBinding(VisualElement.IsVisibleProperty, "FilterDueDateExpanded");
            calendarGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            calendarGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            var calendar = new CalendarView { WidthRequest = 490, HeightRequest = 245 };
            calendar.SetBinding(CalendarView.SelectedDatesProperty, "SelectedDateRange");
            calendar.SetValue(CalendarView.AllowMultipleSelectionProperty, true);
            calendarGrid.Children.Add(calendar, 0, 1);
            dateGrid.Children.Add(calendarGrid, 0, 3, 1, 2);

            var dateValueStack = new StackLayout { Padding = new Thickness(0, 17) };
            dateValueStack.GestureRecognizers.Add(CreateTap("OnExpandFilterTapped", "DueDates"));
            var dateValue = CreateValueLabel("SelectedDateRangeString");
            dateValue.VerticalOptions = LayoutOptions.EndAndExpand;
            dateValueStack.Children.Add(dateValue);
            dateGrid.Children.Add(dateValueStack, 1, 0);

            var dateChevronStack = new StackLayout { Padding = new Thickness(0, 17) };
            dateChevronStack.GestureRecognizers.Add(CreateTap("OnExpandFilterTapped", "DueDates"));
            var dateChevron = CreateChevron(LayoutOptions.Start);
            Grid.SetColumn(dateChevron, 2);
            Grid.SetRow(dateChevron, 0);
            dateChevronStack.Children.Add(dateChevron);
            dateGrid.Children.Add(dateChevronStack, 2, 0);

            filterStack.Children.Add(dateGrid);
            filterStack.Children.Add(CreateSeparator());

            // Buildings
            var buildingsGrid = CreateListSection("Buildings", "Building", "SelectedBuildingsString", "FilterBuildingsExpanded", "Buildings",
                LayoutOptions.Start, filterFieldStringToColor, out var buildingsStack, out var buildingsList);
            filterStack.Children.Add(buildingsGrid);
            filterStack.Children.Add(CreateSeparator());

            // Units
            var unitsGrid = CreateListSection("Units", "Unit", "SelectedUnitString", "FilterUnitsExpanded", "Units",
                LayoutOptions.StartAndExpand, filterFieldStringToColor, out var unitsStack, out var unitsList);
            filterStack.Children.Add(unitsGrid);
            filterStack.Children.Add(CreateSeparator());

            // Tenants
            var tenantsGrid = CreateListSection("Tenants", "Tenants", "SelectedTenantString", "FilterTenantsExpanded", "Tenants",
                LayoutOptions.StartAndExpand, filterFieldStringToColor, out var tenantsStack, out var tenantsList);
            filterStack.Children.Add(tenantsGrid);
            filterStack.Children.Add(CreateSeparator());

            // Payment status
            var statusGrid = new Grid { Padding = new Thickness(0, 17) };
            AddColumns(statusGrid, 1, 3, 1);
            statusGrid.GestureRecognizers.Add(CreateTap("OnExpandFilterTapped", "Status"));
            statusGrid.Children.Add(CreateFieldLabel("Status", "SelectedStatusFlagsString", filterFieldStringToColor), 0, 0);
            var statusStack = new StackLayout();
            statusStack.Children.Add(CreateValueLabel("SelectedStatusFlagsString"));
            var statusOptions = new StackLayout();
            statusOptions.SetBinding(VisualElement.IsVisibleProperty, "FilterStatusExpanded");
            statusOptions.Children.Add(CreateStatusOption("Received", "ReceivedPaymentsCheckBoxImage", "Received", new Thickness(0, 12, 0, 0)));
            statusOptions.Children.Add(CreateStatusOption("Sent", "SentPaymentsCheckBoxImage", "Submitted", new Thickness(0, 12, 0, 0)));
            statusOptions.Children.Add(CreateStatusOption("Reversed", "ReversedPaymentsCheckBoxImage", "Reversed", new Thickness(0, 12, 0, 0)));
            statusOptions.Children.Add(CreateStatusOption("Refunded", "RefundedPaymentsCheckBoxImage", "Refunded", new Thickness(0, 12, 0, 8)));
            statusStack.Children.Add(statusOptions);
            statusGrid.Children.Add(statusStack, 1, 0);
            statusGrid.Children.Add(CreateChevron(LayoutOptions.StartAndExpand), 2, 0);
            filterStack.Children.Add(statusGrid);
            filterStack.Children.Add(CreateSeparator());

            // Amount
            var amountGrid = new Grid { Padding = new Thickness(0, 17) };
            AddColumns(amountGrid, 1, 3, 0.5);
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            amountGrid.GestureRecognizers.Add(CreateTap("OnExpandAmountFilterTapped", "DueDates"));
            amountGrid.Children.Add(CreateFieldLabel("Amount", "FilterAmountString", filterFieldStringToColor), 0, 0);
            amountGrid.Children.Add(CreateValueLabel("FilterAmountString"), 1, 0);
            amountGrid.Children.Add(CreateChevron(LayoutOptions.StartAndExpand), 2, 0);
            filterStack.Children.Add(amountGrid);

            var rootStack = new StackLayout { Spacing = 0 };
            rootStack.Children.Add(filterStack);
            var scrollView = new ScrollView { Content = rootStack };

            var buildingsLoader = new BuildingItemLoader { root = this };
            var buildingsTemplate = new DataTemplate(buildingsLoader.LoadDataTemplate);
            buildingsLoader.parentValues = new object[] { buildingsTemplate, buildingsList, buildingsStack, buildingsGrid, filterStack, rootStack, scrollView, this };
            buildingsList.ItemTemplate = buildingsTemplate;

            var unitsLoader = new UnitItemLoader { root = this };
            var unitsTemplate = new DataTemplate(unitsLoader.LoadDataTemplate);
            unitsLoader.parentValues = new object[] { unitsTemplate, unitsList, unitsStack, unitsGrid, filterStack, rootStack, scrollView, this };
            unitsList.ItemTemplate = unitsTemplate;

            var tenantsLoader = new TenantItemLoader { root = this };
            var tenantsTemplate = new DataTemplate(tenantsLoader.LoadDataTemplate);
            tenantsLoader.parentValues = new object[] { tenantsTemplate, tenantsList, tenantsStack, tenantsGrid, filterStack, rootStack, scrollView, this };
            tenantsList.ItemTemplate = tenantsTemplate;

            Content = scrollView;
        }

        /// <summary>
        /// The out parameters return the inner stack and list so the caller can attach an item
        /// template once the surrounding layout is complete.
        /// </summary>
        private Grid CreateListSection(string parameter, string title, string selectionPath, string expandedPath, string itemsPath,
            LayoutOptions chevronOptions, IValueConverter converter, out StackLayout listStack, out NestedListView listView)
        {
            var grid = new Grid { Padding = new Thickness(0, 17) };
            // Star weights 1:3:1 split a 500-unit width into 100, 300 and 100.
            AddColumns(grid, 1, 3, 1);
            // The tap covers the whole grid, so touching the title, summary or chevron all send
            // the same section name.
            grid.GestureRecognizers.Add(CreateTap("OnExpandFilterTapped", parameter));
            grid.Children.Add(CreateFieldLabel(title, selectionPath, converter), 0, 0);

            listStack = new StackLayout();
            listStack.Children.Add(CreateValueLabel(selectionPath));
            listView = new NestedListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(0, 8, 0, 0),
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                HeightRequest = 150,
                SelectionMode = ListViewSelectionMode.None
            };
            // The list appears only while the section's expanded flag is true; its 150-unit
            // HeightRequest keeps it from stretching the scroll view.
            listView.SetBinding(VisualElement.IsVisibleProperty, expandedPath);
            listView.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            listStack.Children.Add(listView);
            grid.Children.Add(listStack, 1, 0);

            grid.Children.Add(CreateChevron(chevronOptions), 2, 0);
            return grid;
        }

        /// <summary>
        /// Each option sends its name to SetFilterStatus, and its check image is bound so that the
        /// BindingContext decides whether it shows as ticked.
        /// </summary>
        private static StackLayout CreateStatusOption(string parameter, string imagePath, string text, Thickness padding)
        {
            var option = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = padding,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            option.GestureRecognizers.Add(CreateTap("SetFilterStatus", parameter));
            var checkBox = new Image();
            checkBox.SetBinding(Image.SourceProperty, imagePath);
            option.Children.Add(checkBox);
            option.Children.Add(new Label
            {
                Text = text,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            });
            return option;
        }

        /// <summary>
        /// Each value becomes one star-sized column, so (1, 3, 0.5) on a 450-unit grid gives 100,
        /// 300 and 50.
        /// </summary>
        private static void AddColumns(Grid grid, params double[] stars)
        {
            foreach (var star in stars)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(star, GridUnitType.Star) });
        }

        /// <summary>
        /// The command is resolved from the inherited BindingContext, while the parameter is a
        /// fixed string that tells the shared command which section was tapped.
        /// </summary>
        private static TapGestureRecognizer CreateTap(string commandPath, string parameter)
        {
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1, CommandParameter = parameter };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        private static Label CreateFieldLabel(string text, string colorPath, IValueConverter converter)
        {
            var label = new Label
            {
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            // The title text never changes; only its colour follows the selection string through
            // the converter.
            label.SetBinding(Label.TextColorProperty, new Binding(colorPath, converter: converter));
            return label;
        }

        private static Label CreateValueLabel(string textPath)
        {
            var label = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.Gray,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        private static Image CreateChevron(LayoutOptions verticalOptions)
        {
            return new Image
            {
                VerticalOptions = verticalOptions,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "chevron_right.png"
            };
        }

        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.Silver,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        private DataTemplate CreateBuildingItemTemplate()
        {
            return new DataTemplate(() => CreateCheckItemCell("BindingContext.OnBuildingTapped", "BuildingShortAddress", false));
        }

        private DataTemplate CreateUnitItemTemplate()
        {
            return new DataTemplate(() => CreateCheckItemCell("BindingContext.OnUnitTapped", "UnitName", true));
        }

        /// <summary>
        /// Builds one tappable row of an item list: a check image bound to the item's CheckBoxImage
        /// and a label bound to textPath.
        /// </summary>
        private ViewCell CreateCheckItemCell(string commandPath, string textPath, bool fillVertically)
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 6, 0, 6)
            };
            // Only the unit template passes true here.
            if (fillVertically)
                layout.VerticalOptions = LayoutOptions.FillAndExpand;

            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The binding source is this view, not the row's item, so the path starts with
            // BindingContext to reach the command on the view's own context.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
            // The dot path passes the row's item itself as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            layout.GestureRecognizers.Add(tap);

            var image = new Image();
            image.SetBinding(Image.SourceProperty, new Binding("CheckBoxImage"));
            layout.Children.Add(image);

            var label = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            label.SetBinding(Label.TextProperty, new Binding(textPath));
            layout.Children.Add(label);

            return new ViewCell { View = layout };
        }
    }
}
