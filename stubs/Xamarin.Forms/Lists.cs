// Stand-in for Xamarin.Forms: data templates, cells, ListView realizing one cell per item, menu and toolbar items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class DataTemplate : IDataTemplate
    {
        Func<object> _load;
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { _load = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }
        public DataTemplate(Type type) : this(() => Activator.CreateInstance(type)) { }
        Func<object> IDataTemplate.LoadTemplate { get => _load; set => _load = value; }
        public object CreateContent()
        {
            if (this is DataTemplateSelector) throw new NotSupportedException("Use SelectTemplate on a DataTemplateSelector");
            return _load?.Invoke();
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BP.Make<MenuItem, string>("Text");
        public static readonly BindableProperty CommandProperty = BP.Make<MenuItem, ICommand>("Command");
        public static readonly BindableProperty CommandParameterProperty = BP.Make<MenuItem, object>("CommandParameter");
        public static readonly BindableProperty IconImageSourceProperty = BP.Make<MenuItem, ImageSource>("IconImageSource");
        public static readonly BindableProperty IsDestructiveProperty = BP.Make<MenuItem, bool>("IsDestructive");
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsDestructive { get => (bool)GetValue(IsDestructiveProperty); set => SetValue(IsDestructiveProperty, value); }
        public event EventHandler Clicked;
        public void SendClicked()
        {
            if (Command != null && !Command.CanExecute(CommandParameter)) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            Command?.Execute(CommandParameter);
        }
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItem() { }
        public ToolbarItem(string name, string icon, Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0)
        {
            Text = name; IconImageSource = icon; Order = order; Priority = priority;
            if (activated != null) Clicked += (s, e) => activated();
        }
        public ToolbarItemOrder Order { get; set; }
        public int Priority { get; set; }
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BP.Make<Cell, bool>("IsEnabled", true);
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
        public IList<MenuItem> ContextActions { get; }
        protected Cell() { ContextActions = new ElementCollection<MenuItem>(this); }
        public event EventHandler Tapped;
        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        public void SendTapped() => OnTapped();
        public void ForceUpdateSize() { }
        internal override IEnumerable<Element> ChildElements => LogicalChildren.Concat(ContextActions);
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View _view;
        public View View { get => _view; set { var old = _view; _view = value; Adopt(old, value); OnPropertyChanged(); } }
        public override IEnumerable<Element> LogicalChildren => _view == null ? Enumerable.Empty<Element>() : new[] { _view };
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BP.Make<TextCell, string>("Text");
        public static readonly BindableProperty DetailProperty = BP.Make<TextCell, string>("Detail");
        public static readonly BindableProperty TextColorProperty = BP.Make<TextCell, Color>("TextColor", Color.Default);
        public static readonly BindableProperty DetailColorProperty = BP.Make<TextCell, Color>("DetailColor", Color.Default);
        public static readonly BindableProperty CommandProperty = BP.Make<TextCell, ICommand>("Command");
        public static readonly BindableProperty CommandParameterProperty = BP.Make<TextCell, object>("CommandParameter");
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color DetailColor { get => (Color)GetValue(DetailColorProperty); set => SetValue(DetailColorProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        protected override void OnTapped()
        {
            base.OnTapped();
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }

    public class ImageCell : TextCell
    {
        public static readonly BindableProperty ImageSourceProperty = BP.Make<ImageCell, ImageSource>("ImageSource");
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ListView : View
    {
        static void Realize(BindableObject b, object o, object n) => ((ListView)b).Realize();
        public static readonly BindableProperty ItemsSourceProperty = BP.Make<ListView, IEnumerable>("ItemsSource", null, BindingMode.OneWay, (b, o, n) => ((ListView)b).OnItemsSourceChanged((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BP.Make<ListView, DataTemplate>("ItemTemplate", null, BindingMode.OneWay, Realize);
        public static readonly BindableProperty SelectedItemProperty = BP.Make<ListView, object>("SelectedItem", null, BindingMode.OneWayToSource,
            (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));
        public static readonly BindableProperty SelectionModeProperty = BP.Make<ListView, ListViewSelectionMode>("SelectionMode", ListViewSelectionMode.Single);
        public static readonly BindableProperty HasUnevenRowsProperty = BP.Make<ListView, bool>("HasUnevenRows");
        public static readonly BindableProperty RowHeightProperty = BP.Make<ListView, int>("RowHeight", -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = BP.Make<ListView, SeparatorVisibility>("SeparatorVisibility");
        public static readonly BindableProperty SeparatorColorProperty = BP.Make<ListView, Color>("SeparatorColor", Color.Default);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BP.Make<ListView, bool>("IsPullToRefreshEnabled");
        public static readonly BindableProperty IsRefreshingProperty = BP.Make<ListView, bool>("IsRefreshing", false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BP.Make<ListView, ICommand>("RefreshCommand");
        public static readonly BindableProperty HeaderProperty = BP.Make<ListView, object>("Header", null, BindingMode.OneWay, (b, o, n) => ((Element)b).Adopt(o as Element, n as Element));
        public static readonly BindableProperty FooterProperty = BP.Make<ListView, object>("Footer", null, BindingMode.OneWay, (b, o, n) => ((Element)b).Adopt(o as Element, n as Element));
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BP.Make<ListView, ScrollBarVisibility>("HorizontalScrollBarVisibility");
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BP.Make<ListView, ScrollBarVisibility>("VerticalScrollBarVisibility");

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public ListViewCachingStrategy CachingStrategy { get; set; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler Refreshing;

        readonly List<Cell> _cells = new List<Cell>();
        INotifyCollectionChanged _observed;

        public ListView() { }
        public ListView(ListViewCachingStrategy cachingStrategy) { CachingStrategy = cachingStrategy; }

        public IReadOnlyList<Cell> Cells => _cells;
        public override IEnumerable<Element> LogicalChildren =>
            new[] { Header as Element }.Where(e => e != null).Concat(_cells).Concat(new[] { Footer as Element }.Where(e => e != null));

        int IndexOf(object item) => item == null || ItemsSource == null ? -1 : ItemsSource.Cast<object>().ToList().IndexOf(item);

        void OnItemsSourceChanged(IEnumerable source)
        {
            if (_observed != null) _observed.CollectionChanged -= OnCollectionChanged;
            _observed = source as INotifyCollectionChanged;
            if (_observed != null) _observed.CollectionChanged += OnCollectionChanged;
            Realize();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0 && e.NewStartingIndex <= _cells.Count)
            {
                int i = e.NewStartingIndex;
                foreach (var item in e.NewItems) _cells.Insert(i++, MakeCell(item));
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0 && e.OldStartingIndex + e.OldItems.Count <= _cells.Count)
            {
                for (int k = 0; k < e.OldItems.Count; k++)
                {
                    _cells[e.OldStartingIndex].Parent = null;
                    _cells.RemoveAt(e.OldStartingIndex);
                }
            }
            else Realize();
            OnPropertyChanged(nameof(Cells));
        }

        void Realize()
        {
            foreach (var c in _cells) c.Parent = null;
            _cells.Clear();
            if (ItemsSource != null)
                foreach (var item in ItemsSource.Cast<object>().ToList()) _cells.Add(MakeCell(item));
            OnPropertyChanged(nameof(Cells));
        }

        protected virtual Cell CreateDefault(object item) => new TextCell { Text = item?.ToString() };

        Cell MakeCell(object item)
        {
            var template = ItemTemplate;
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, this);
            var content = template?.CreateContent();
            var cell = content as Cell ?? (content is View v ? new ViewCell { View = v } : CreateDefault(item));
            cell.BindingContext = item;
            cell.Parent = this;
            return cell;
        }

        public void SendItemTapped(object item)
        {
            int index = IndexOf(item);
            if (SelectionMode != ListViewSelectionMode.None) SelectedItem = item;
            if (index >= 0 && index < _cells.Count) _cells[index].SendTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        public void SendRefreshing()
        {
            IsRefreshing = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
            if (RefreshCommand?.CanExecute(null) == true) RefreshCommand.Execute(null);
        }

        public void BeginRefresh() => SendRefreshing();
        public void EndRefresh() => IsRefreshing = false;
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }
    }
}
