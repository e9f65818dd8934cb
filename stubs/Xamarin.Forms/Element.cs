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
        public string AutomationId { get; set; }
        public string StyleId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                if (value != null) SetInheritedBindingContext(this, value.BindingContext);
                if (ResourceDictionary.ImplicitStyles > 0) RefreshStylesDeep();
                OnPropertyChanged(nameof(Parent));
            }
        }

        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();
        internal virtual IEnumerable<Element> ChildElements => LogicalChildren;

        protected override void OnBindingContextChanged()
        {
            foreach (var child in ChildElements.ToList()) SetInheritedBindingContext(child, BindingContext);
        }

        internal void Adopt(Element oldChild, Element newChild)
        {
            if (oldChild != null && oldChild.Parent == this) oldChild.Parent = null;
            if (newChild != null) newChild.Parent = this;
        }

        /// <summary>
        /// Keeps walking up past scopes that lack the name and returns null when none has it,
        /// whereas Xamarin.Forms looks only in the nearest name scope and throws
        /// InvalidOperationException when the element has none.
        /// </summary>
        public object FindByName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
                if (NameScope.GetNameScope(e)?.FindByName(name) is object found) return found;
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
                if ((e as VisualElement)?.HasResources == true && ((VisualElement)e).Resources.TryGetValue(key, out value)) return true;
            value = null;
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value);
        }
    }

    public class ElementCollection<T> : Collection<T>
    {
        readonly Element _owner;
        public ElementCollection(Element owner) { _owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); if (item is Element e) e.Parent = _owner; }
        protected override void RemoveItem(int index) { Detach(this[index]); base.RemoveItem(index); }
        protected override void ClearItems() { foreach (var o in this.ToList()) Detach(o); base.ClearItems(); }
        void Detach(T item) { if (item is Element e && e.Parent == _owner) e.Parent = null; }
    }

    /// <summary>
    /// Has no MergedDictionaries, so lookups here see only this dictionary's own keys, unlike
    /// Xamarin.Forms.
    /// </summary>
    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        internal static int ImplicitStyles;
        readonly Dictionary<string, object> _d = new Dictionary<string, object>();
        public object this[string key] { get => _d[key]; set { if (value is Style) ImplicitStyles++; _d[key] = value; } }
        public void Add(string key, object value) { if (value is Style) ImplicitStyles++; _d.Add(key, value); }
        public void Add(Style style) => Add(style.TargetType.FullName, style);
        public bool TryGetValue(string key, out object value) => _d.TryGetValue(key, out value);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _d.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _d.GetEnumerator();
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal void Apply(BindableObject target, int level) { foreach (var s in Setters) target.Set(s.Property, s.Value, level, false, false); }
        internal void Unapply(BindableObject target, int level) { foreach (var s in Setters) target.Reset(s.Property, level); }
    }

    public interface IGestureRecognizer { }

    public sealed class TapGestureRecognizer : Element, IGestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TapGestureRecognizer));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(TapGestureRecognizer));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get; set; } = 1;
        public event EventHandler Tapped;

        public void SendTapped(View sender)
        {
            var cmd = Command;
            var param = CommandParameter;
            if (cmd != null && cmd.CanExecute(param)) cmd.Execute(param);
            // Raised with EventArgs.Empty, whereas Xamarin.Forms passes TappedEventArgs carrying
            // the command parameter.
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Only these three members; Xamarin.Forms' INavigation also has modal, pop-to-root, insert and
    /// remove operations.
    /// </summary>
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task<Page> PopAsync();
        Task PushAsync(Page page);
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
        public IReadOnlyList<Page> NavigationStack => Nav()?.Stack.ToList() ?? new List<Page>();
        public Task<Page> PopAsync() => Nav().PopAsync();
        public Task PushAsync(Page page) => Nav().PushAsync(page);
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public interface IDataTemplate { Func<object> LoadTemplate { get; set; } }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.Create("NameScope", typeof(INameScope), typeof(NameScope));
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        public object FindByName(string name) => _names.TryGetValue(name, out var o) ? o : null;
        public void RegisterName(string name, object scopedElement) => _names.Add(name, scopedElement);
        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }
}
