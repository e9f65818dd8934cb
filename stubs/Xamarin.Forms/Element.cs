// Stand-in for Xamarin.Forms: element tree, name scopes, resources, styles, gestures and navigation proxy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract class Element : BindableObject
    {
        Element _parent;
        public Guid Id { get; } = Guid.NewGuid();
        public string AutomationId { get; set; }
        public string ClassId { get; set; }
        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                OnParentSetting(value);
                _parent = value;
                OnParentSet();
                if (value != null) SetInheritedBindingContext(this, value.BindingContext);
                if (ResourceDictionary.ImplicitStyles > 0) RefreshStylesDeep();
                OnPropertyChanged(nameof(Parent));
            }
        }

        private protected virtual void OnParentSetting(Element value) { }
        protected virtual void OnParentSet() { }

        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();
        internal virtual IEnumerable<Element> ChildElements => LogicalChildren;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in ChildElements.ToList()) SetInheritedBindingContext(child, BindingContext);
        }

        internal void Adopt(Element oldChild, Element newChild)
        {
            if (oldChild != null && oldChild.Parent == this) oldChild.Parent = null;
            if (newChild != null) newChild.Parent = this;
        }

        public object FindByName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
            {
                var found = NameScope.GetNameScope(e)?.FindByName(name);
                if (found != null) return found;
            }
            return null;
        }

        public T FindByName<T>(string name) => (T)FindByName(name);

        internal virtual void RefreshImplicitStyle() { }
        internal void RefreshStylesDeep()
        {
            RefreshImplicitStyle();
            foreach (var c in ChildElements.ToList()) c.RefreshStylesDeep();
        }

        internal bool TryFindResource(string key, out object value)
        {
            for (var e = this; e != null; e = e.Parent)
            {
                if (e is VisualElement ve && ve.HasResources && ve.Resources.TryGetValue(key, out value)) return true;
                if (e is Application app && app.Resources.TryGetValue(key, out value)) return true;
            }
            value = null;
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value);
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            if (TryFindResource(key, out var v)) SetValue(property, v);
        }
    }

    public class ElementCollection<T> : Collection<T>
    {
        readonly Element _owner;
        internal Action Changed;
        public ElementCollection(Element owner) { _owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Attach(item); }
        protected override void SetItem(int index, T item) { var old = this[index]; base.SetItem(index, item); Detach(old); Attach(item); }
        protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); Detach(old); }
        protected override void ClearItems() { var all = this.ToList(); base.ClearItems(); foreach (var o in all) Detach(o); Changed?.Invoke(); }
        void Attach(T item) { if (item is Element e) e.Parent = _owner; Changed?.Invoke(); }
        void Detach(T item) { if (item is Element e && e.Parent == _owner) e.Parent = null; Changed?.Invoke(); }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        public object FindByName(string name) => name != null && _names.TryGetValue(name, out var o) ? o : null;
        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope", nameof(name));
            _names[name] = scopedElement;
        }
        public void UnregisterName(string name) => _names.Remove(name);
        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }
}

namespace Xamarin.Forms
{
    public class ResourceDictionary : IDictionary<string, object>
    {
        internal static int ImplicitStyles;
        readonly Dictionary<string, object> _d = new Dictionary<string, object>();
        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

        public object this[string key]
        {
            get => TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            set { Track(value); _d[key] = value; }
        }
        public void Add(string key, object value)
        {
            if (_d.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            Track(value);
            _d.Add(key, value);
        }
        public void Add(Style style) => Add(style.TargetType.FullName, style);
        public void Add(ResourceDictionary mergedResourceDictionary) => MergedDictionaries.Add(mergedResourceDictionary);
        static void Track(object value) { if (value is Style) ImplicitStyles++; }
        public bool TryGetValue(string key, out object value)
        {
            if (key != null && _d.TryGetValue(key, out value)) return true;
            foreach (var m in MergedDictionaries.Reverse()) if (m.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }
        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) => _d.Remove(key);
        public void Clear() => _d.Clear();
        public ICollection<string> Keys => _d.Keys;
        public ICollection<object> Values => _d.Values;
        public int Count => _d.Count;
        public bool IsReadOnly => false;
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_d).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)_d).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => _d.Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _d.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _d.GetEnumerator();
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Style BasedOn { get; set; }
        public string BaseResourceKey { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        public string Class { get; set; }

        IEnumerable<Setter> All => (BasedOn?.All ?? Enumerable.Empty<Setter>()).Concat(Setters);
        internal void Apply(BindableObject target, int level)
        {
            foreach (var s in All.Where(s => s.Property != null)) target.Set(s.Property, s.Value, level, false, false);
        }
        internal void Unapply(BindableObject target, int level)
        {
            foreach (var s in All.Where(s => s.Property != null)) target.Reset(s.Property, level);
        }
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(TapGestureRecognizer));
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create("NumberOfTapsRequired", typeof(int), typeof(TapGestureRecognizer), 1);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }
        public event EventHandler Tapped;

        public void SendTapped(View sender)
        {
            var cmd = Command;
            var param = CommandParameter;
            if (cmd != null && cmd.CanExecute(param)) cmd.Execute(param);
            Tapped?.Invoke(sender, new TappedEventArgs(param));
        }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    sealed class NavigationProxy : INavigation
    {
        readonly Element _owner;
        public NavigationProxy(Element owner) { _owner = owner; }

        NavigationPage Nav()
        {
            for (var e = _owner; e != null; e = e.Parent) if (e is NavigationPage np) return np;
            return null;
        }
        NavigationPage Required() => Nav() ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        static Application App => Application.Current ?? throw new InvalidOperationException("No Application.Current for modal navigation");

        public IReadOnlyList<Page> NavigationStack => Nav()?.Stack.ToList() ?? new List<Page>();
        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalStack ?? new List<Page>();
        public void InsertPageBefore(Page page, Page before) => Required().InsertPageBefore(page, before);
        public void RemovePage(Page page) => Required().RemovePage(page);
        public Task<Page> PopAsync() => Required().PopAsync();
        public Task<Page> PopAsync(bool animated) => Required().PopAsync();
        public Task PopToRootAsync() => Required().PopToRootAsync();
        public Task PopToRootAsync(bool animated) => Required().PopToRootAsync();
        public Task PushAsync(Page page) => Required().PushAsync(page);
        public Task PushAsync(Page page, bool animated) => Required().PushAsync(page);
        public Task<Page> PopModalAsync() => App.PopModal();
        public Task<Page> PopModalAsync(bool animated) => App.PopModal();
        public Task PushModalAsync(Page page) => App.PushModal(page);
        public Task PushModalAsync(Page page, bool animated) => App.PushModal(page);
    }
}
