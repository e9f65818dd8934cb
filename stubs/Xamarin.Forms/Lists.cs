// Stand-in for Xamarin.Forms: data templates, cells and ListView realizing one cell per item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class DataTemplate : IDataTemplate
    {
        Func<object> _load;
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { _load = loadTemplate; }
        Func<object> IDataTemplate.LoadTemplate { get => _load; set => _load = value; }
        /// <summary>
        /// With no loader set, this returns null, whereas Xamarin.Forms throws an
        /// InvalidOperationException when LoadTemplate is null.
        /// </summary>
        public object CreateContent() => _load?.Invoke();
    }

    public abstract class Cell : Element { }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View _view;
        public View View { get => _view; set { var old = _view; _view = value; Adopt(old, value); } }
        public override IEnumerable<Element> LogicalChildren => BP.One(_view);
    }

    public class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BP.Make<ListView, IEnumerable>("ItemsSource", null, BindingMode.OneWay, (b, o, n) => ((ListView)b).OnItemsSourceChanged((IEnumerable)n));
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        DataTemplate _template;
        public DataTemplate ItemTemplate { get => _template; set { if (_template != value) { _template = value; Realize(); } } }
        public ListViewSelectionMode SelectionMode { get; set; } = ListViewSelectionMode.Single;
        public bool HasUnevenRows { get; set; }
        public SeparatorVisibility SeparatorVisibility { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        /// <summary>
        /// CachingStrategy is only stored. Every item gets a cell at once, whereas Xamarin.Forms
        /// creates and recycles cells as rows scroll into view.
        /// </summary>
        public ListViewCachingStrategy CachingStrategy { get; set; }

        readonly List<Cell> _cells = new List<Cell>();
        INotifyCollectionChanged _observed;
        public ListView() { }
        public ListView(ListViewCachingStrategy cachingStrategy) { CachingStrategy = cachingStrategy; }
        public override IEnumerable<Element> LogicalChildren => _cells;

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
                for (int k = 0; k < e.OldItems.Count; k++)
                {
                    _cells[e.OldStartingIndex].Parent = null;
                    _cells.RemoveAt(e.OldStartingIndex);
                }
            else Realize();
        }

        void Realize()
        {
            foreach (var c in _cells) c.Parent = null;
            _cells.Clear();
            if (ItemsSource != null)
                foreach (var item in ItemsSource.Cast<object>().ToList()) _cells.Add(MakeCell(item));
        }

        Cell MakeCell(object item)
        {
            // Without an ItemTemplate this stub wraps each item in a ViewCell that has no View,
            // whereas Xamarin.Forms falls back to a TextCell showing the item's ToString text.
            var content = _template?.CreateContent();
            var cell = content as Cell ?? new ViewCell { View = content as View };
            cell.BindingContext = item;
            cell.Parent = this;
            return cell;
        }
    }
}
