// Stand-in for Xamarin.Forms: bindable objects, bindable properties, bindings and value conversion.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only three modes here; Xamarin.Forms also has OneWayToSource and OneTime.
    /// </summary>
    public enum BindingMode { Default, TwoWay, OneWay }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;

        /// <summary>
        /// Takes only a change callback, whereas Xamarin.Forms' Create also accepts validate,
        /// coerce, property-changing and default-value-creator delegates; the CreateAttached and
        /// CreateReadOnly variants do not exist here either.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
        {
            if (defaultValue == null && returnType.IsValueType) defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null) try { defaultValue = TypeConv.Convert(defaultValue, returnType); } catch { }
            return new BindableProperty { PropertyName = propertyName, ReturnType = returnType, DefaultValue = defaultValue, Changed = propertyChanged,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode };
        }
    }

    /// <summary>
    /// Unlike Xamarin.Forms, raises no PropertyChanging or BindingContextChanged event and has no
    /// ClearValue, RemoveBinding or IsSet.
    /// </summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal const int Default = 0, ImplicitStyle = 1, ExplicitStyle = 2, Local = 3;
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.ContextChanged());
        sealed class Slot { public object Value; public int Level; public BindingExpression Binding; }
        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        internal object InheritedContext;
        public event PropertyChangedEventHandler PropertyChanged;
        public object BindingContext { get => GetValue(BindingContextProperty); set => SetValue(BindingContextProperty, value); }

        Slot S(BindableProperty p)
        {
            if (!_slots.TryGetValue(p, out var s)) _slots[p] = s = new Slot { Value = p == BindingContextProperty ? InheritedContext : p.DefaultValue };
            return s;
        }

        public object GetValue(BindableProperty property) => S(property).Value;
        public void SetValue(BindableProperty property, object value) => Set(property, value, Local, false, true);

        internal void Reset(BindableProperty p, int onlyLevel)
        {
            var s = S(p);
            if (s.Level != onlyLevel) return;
            s.Level = Default;
            Set(p, p == BindingContextProperty ? InheritedContext : p.DefaultValue, Default, false, false);
        }

        internal void Set(BindableProperty p, object value, int level, bool fromBinding, bool manual)
        {
            var s = S(p);
            if (level < s.Level) return;
            object v;
            try { v = TypeConv.Convert(value, p.ReturnType); }
            catch when (fromBinding) { return; }
            if (manual && s.Binding?.Mode == BindingMode.OneWay) { s.Binding.Detach(); s.Binding = null; }
            s.Level = level;
            var old = s.Value;
            if (Equals(old, v)) return;
            s.Value = v;
            OnPropertyChanged(p.PropertyName);
            p.Changed?.Invoke(this, old, v);
            if (!fromBinding && s.Binding?.Mode == BindingMode.TwoWay) s.Binding.WriteBack(v);
        }

        public void SetBinding(BindableProperty targetProperty, Binding binding)
        {
            var s = S(targetProperty);
            s.Binding?.Detach();
            s.Binding = new BindingExpression(this, targetProperty, binding);
            s.Binding.Apply();
        }

        /// <summary>
        /// Xamarin.Forms' SetBinding extension also takes a converter and a string format; this
        /// overload takes only path and mode.
        /// </summary>
        public void SetBinding(BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default) => SetBinding(targetProperty, new Binding(path, mode));

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable.InheritedContext = value;
            var s = bindable.S(BindingContextProperty);
            if (s.Binding != null) s.Binding.Apply();
            else bindable.Set(BindingContextProperty, value, Default, false, false);
        }

        void ContextChanged()
        {
            foreach (var kv in _slots.Where(kv => kv.Value.Binding != null && kv.Key != BindingContextProperty).ToList()) kv.Value.Binding?.Apply();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() { }
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public sealed class Binding
    {
        /// <summary>
        /// converterParameter is accepted but dropped, so converters here always get a null
        /// parameter, whereas Xamarin.Forms keeps it as ConverterParameter and passes it to Convert
        /// and ConvertBack.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; StringFormat = stringFormat; Source = source;
        }
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object Source { get; set; }
    }

    sealed class BindingExpression
    {
        readonly BindableObject _target;
        readonly BindableProperty _prop;
        readonly Binding _b;
        readonly string[] _parts;
        readonly List<(INotifyPropertyChanged src, PropertyChangedEventHandler h)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        bool _writing, _detached;

        public BindingExpression(BindableObject target, BindableProperty prop, Binding binding)
        {
            _target = target; _prop = prop; _b = binding;
            var path = (binding.Path ?? "").Trim();
            // Paths are split on dots only, so indexer steps such as Items[0], which Xamarin.Forms
            // supports, never resolve here.
            _parts = path == "" || path == "." ? new string[0] : path.Split('.').Select(p => p.Trim()).ToArray();
        }

        public BindingMode Mode => _b.Mode == BindingMode.Default ? _prop.DefaultBindingMode : _b.Mode;
        object Source => _b.Source ?? (_prop == BindableObject.BindingContextProperty ? _target.InheritedContext : _target.BindingContext);
        public void Detach() { _detached = true; Unsubscribe(); }
        void Unsubscribe() { foreach (var (src, h) in _subs) src.PropertyChanged -= h; _subs.Clear(); }

        public void Apply()
        {
            if (_detached) return;
            Unsubscribe();
            // This stub has no FallbackValue or TargetNullValue, so an unresolved path falls back
            // to the property default, whereas Xamarin.Forms uses those Binding values when they
            // are set.
            object v = _prop.DefaultValue;
            if (Resolve(out var value))
            {
                v = _b.Converter != null ? _b.Converter.Convert(value, _prop.ReturnType, null, CultureInfo.CurrentUICulture) : value;
                if (v != null && !string.IsNullOrEmpty(_b.StringFormat)) v = string.Format(_b.StringFormat, v);
            }
            _target.Set(_prop, v, BindableObject.Local, true, false);
        }

        bool Resolve(out object value)
        {
            value = null;
            var o = Source;
            if (o == null) return false;
            for (int i = 0; i < _parts.Length; i++)
            {
                if (o is INotifyPropertyChanged npc)
                {
                    var name = _parts[i];
                    PropertyChangedEventHandler h = (s, e) => { if (!_writing && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)) Apply(); };
                    npc.PropertyChanged += h;
                    _subs.Add((npc, h));
                }
                if (!Reflect.TryGet(o, _parts[i], out o) || (o == null && i < _parts.Length - 1)) return false;
            }
            value = o;
            return true;
        }

        public void WriteBack(object v)
        {
            if (_parts.Length == 0 || _detached) return;
            var o = Source;
            for (int i = 0; i < _parts.Length - 1 && o != null; i++)
                if (!Reflect.TryGet(o, _parts[i], out o)) return;
            if (o == null) return;
            var last = _parts[_parts.Length - 1];
            var pi = Reflect.Prop(o.GetType(), last);
            BindableProperty bp = null;
            Type type;
            if (pi != null && pi.CanWrite) type = pi.PropertyType;
            else if (o is BindableObject && (bp = Reflect.FindProperty(o.GetType(), last)) != null) type = bp.ReturnType;
            else return;
            if (_b.Converter != null) v = _b.Converter.ConvertBack(v, type, null, CultureInfo.CurrentUICulture);
            try { v = TypeConv.Convert(v, type); } catch { return; }
            _writing = true;
            try { if (bp != null) ((BindableObject)o).SetValue(bp, v); else pi.SetValue(o, v); }
            finally { _writing = false; }
        }
    }

    static class Reflect
    {
        const BindingFlags Decl = BindingFlags.Public | BindingFlags.DeclaredOnly;
        public static PropertyInfo Prop(Type t, string name)
        {
            for (var x = t; x != null; x = x.BaseType)
            {
                var p = x.GetProperty(name, Decl | BindingFlags.Instance);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        public static BindableProperty FindProperty(Type t, string name)
        {
            for (var x = t; x != null; x = x.BaseType)
                if (x.GetField(name + "Property", Decl | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) is BindableProperty bp) return bp;
            return null;
        }

        public static bool TryGet(object o, string name, out object value)
        {
            value = null;
            var p = Prop(o.GetType(), name);
            if (p != null && p.CanRead) { value = p.GetValue(o); return true; }
            if (o is BindableObject b && FindProperty(o.GetType(), name) is BindableProperty bp) { value = b.GetValue(bp); return true; }
            return false;
        }
    }

    static class TypeConv
    {
        public static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            var u = Nullable.GetUnderlyingType(type) ?? type;
            if (u.IsInstanceOfType(value)) return value;
            if (value is string s) return FromString(s, u);
            if (u == typeof(string)) return value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
            if (u.IsEnum) return Enum.ToObject(u, value);
            var op = FindImplicit(u, value.GetType());
            if (op != null) return op.Invoke(null, new[] { value });
            return System.Convert.ChangeType(value, u, CultureInfo.InvariantCulture);
        }

        static MethodInfo FindImplicit(Type to, Type from) =>
            to.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(from.GetMethods(BindingFlags.Public | BindingFlags.Static))
              .FirstOrDefault(m => m.Name == "op_Implicit" && to.IsAssignableFrom(m.ReturnType) && m.GetParameters()[0].ParameterType.IsAssignableFrom(from));

        public static object FromString(string s, Type t)
        {
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string) || t == typeof(object)) return s;
            t = Nullable.GetUnderlyingType(t) ?? t;
            s = s.Trim();
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(double) && !double.TryParse(s, NumberStyles.Float, inv, out _) && Enum.TryParse<NamedSize>(s, true, out var ns)) return Device.GetNamedSize(ns, null);
            if (t.IsPrimitive) return System.Convert.ChangeType(s, t, inv);
            if (t == typeof(Color)) return s.StartsWith("#") ? Color.FromHex(s) : (Color)typeof(Color).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase).GetValue(null);
            if (t == typeof(Thickness)) return Thickness.Parse(s);
            if (t == typeof(GridLength)) return GridLength.Parse(s);
            if (t.GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase) is FieldInfo fi && t.IsAssignableFrom(fi.FieldType)) return fi.GetValue(null);
            return FindImplicit(t, typeof(string)).Invoke(null, new object[] { s });
        }
    }
}
