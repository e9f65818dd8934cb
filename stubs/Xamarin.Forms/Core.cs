// Stand-in for Xamarin.Forms: bindable objects, bindable properties, bindings and value conversion.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        public bool IsReadOnly { get; private set; }
        internal ValidateValueDelegate Validate;
        internal BindingPropertyChangedDelegate Changed;
        internal BindingPropertyChangingDelegate Changing;
        internal CoerceValueDelegate Coerce;
        internal CreateDefaultValueDelegate DefaultCreator;

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType) defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null) { try { defaultValue = TypeConv.Convert(defaultValue, returnType); } catch { } }
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
                Validate = validateValue, Changed = propertyChanged, Changing = propertyChanging, Coerce = coerceValue, DefaultCreator = defaultValueCreator
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            var p = Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
            p.IsReadOnly = true;
            return new BindablePropertyKey(p);
        }

        public static BindablePropertyKey CreateAttachedReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => CreateReadOnly(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        internal object GetDefault(BindableObject b) => DefaultCreator != null ? DefaultCreator(b) : DefaultValue;
        public override string ToString() => PropertyName;
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty p) { BindableProperty = p; }
        public BindableProperty BindableProperty { get; }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal const int Default = 0, ImplicitStyle = 1, ExplicitStyle = 2, Local = 3;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.ContextChanged());

        sealed class Slot { public object Value; public int Level; public BindingExpression Binding; }
        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        internal object InheritedContext;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext { get => GetValue(BindingContextProperty); set => SetValue(BindingContextProperty, value); }

        Slot S(BindableProperty p)
        {
            if (!_slots.TryGetValue(p, out var s))
                _slots[p] = s = new Slot { Value = p == BindingContextProperty ? InheritedContext : p.GetDefault(this) };
            return s;
        }

        public object GetValue(BindableProperty property) => S(property).Value;
        public void SetValue(BindableProperty property, object value) => Set(property, value, Local, false, true);
        public void SetValue(BindablePropertyKey propertyKey, object value) => Set(propertyKey.BindableProperty, value, Local, false, true);
        public bool IsSet(BindableProperty property) => _slots.TryGetValue(property, out var s) && s.Level > Default;

        public void ClearValue(BindableProperty property) => Reset(property, -1);
        public void ClearValue(BindablePropertyKey propertyKey) => Reset(propertyKey.BindableProperty, -1);

        internal void Reset(BindableProperty p, int onlyLevel)
        {
            var s = S(p);
            if (onlyLevel >= 0 && s.Level != onlyLevel) return;
            s.Level = Default;
            Set(p, p == BindingContextProperty ? InheritedContext : p.GetDefault(this), Default, false, false);
        }

        internal void Set(BindableProperty p, object value, int level, bool fromBinding, bool manual)
        {
            var s = S(p);
            if (level < s.Level) return;
            object v;
            try { v = TypeConv.Convert(value, p.ReturnType); }
            catch (Exception e)
            {
                if (fromBinding) return;
                throw new ArgumentException($"Cannot convert \"{value}\" to {p.ReturnType} for property {p.PropertyName}", nameof(value), e);
            }
            if (p.Coerce != null) v = p.Coerce(this, v);
            if (p.Validate != null && !p.Validate(this, v))
            {
                if (fromBinding) return;
                throw new ArgumentException($"Value is an invalid value for {p.PropertyName}", nameof(value));
            }
            if (manual && s.Binding != null && (s.Binding.Mode == BindingMode.OneWay || s.Binding.Mode == BindingMode.OneTime))
            {
                s.Binding.Detach();
                s.Binding = null;
            }
            s.Level = level;
            var old = s.Value;
            if (Equals(old, v)) return;
            p.Changing?.Invoke(this, old, v);
            OnPropertyChanging(p.PropertyName);
            s.Value = v;
            OnPropertyChanged(p.PropertyName);
            p.Changed?.Invoke(this, old, v);
            if (!fromBinding && s.Binding != null && (s.Binding.Mode == BindingMode.TwoWay || s.Binding.Mode == BindingMode.OneWayToSource))
                s.Binding.WriteBack(v);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (!(binding is Binding b)) throw new NotSupportedException("Only Binding is supported");
            var s = S(targetProperty);
            s.Binding?.Detach();
            s.Binding = new BindingExpression(this, targetProperty, b);
            s.Binding.Apply();
        }

        public void SetBinding(BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));

        public void RemoveBinding(BindableProperty property)
        {
            if (_slots.TryGetValue(property, out var s) && s.Binding != null) { s.Binding.Detach(); s.Binding = null; }
        }

        internal Binding GetBinding(BindableProperty property) => _slots.TryGetValue(property, out var s) ? s.Binding?.Binding : null;

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            bindable.InheritedContext = value;
            var s = bindable.S(BindingContextProperty);
            if (s.Binding != null) s.Binding.Apply();
            else bindable.Set(BindingContextProperty, value, Default, false, false);
        }

        void ContextChanged()
        {
            foreach (var kv in _slots.Where(kv => kv.Value.Binding != null && kv.Key != BindingContextProperty).ToList())
                kv.Value.Binding?.Apply();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null) => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        public void UnapplyBindings() { foreach (var s in _slots.Values) s.Binding?.Detach(); }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
        public string UpdateSourceEventName { get; set; }
    }

    sealed class BindingExpression
    {
        readonly BindableObject _target;
        readonly BindableProperty _prop;
        internal readonly Binding Binding;
        readonly string[] _parts;
        readonly List<(INotifyPropertyChanged src, PropertyChangedEventHandler h)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        bool _writing, _detached;

        public BindingExpression(BindableObject target, BindableProperty prop, Binding binding)
        {
            _target = target; _prop = prop; Binding = binding;
            var path = (binding.Path ?? "").Trim();
            _parts = path == "" || path == "." ? new string[0] : path.Split('.').Select(p => p.Trim()).ToArray();
        }

        public BindingMode Mode => Binding.Mode == BindingMode.Default ? _prop.DefaultBindingMode : Binding.Mode;
        object Source => Binding.Source ?? (_prop == BindableObject.BindingContextProperty ? _target.InheritedContext : _target.BindingContext);

        public void Detach() { _detached = true; Unsubscribe(); }

        void Unsubscribe()
        {
            foreach (var (src, h) in _subs) src.PropertyChanged -= h;
            _subs.Clear();
        }

        public void Apply()
        {
            if (_detached) return;
            Unsubscribe();
            if (Mode == BindingMode.OneWayToSource) { WriteBack(_target.GetValue(_prop)); return; }
            object v;
            if (!Resolve(Mode != BindingMode.OneTime, out var value)) v = Binding.FallbackValue ?? _prop.GetDefault(_target);
            else
            {
                v = Binding.Converter != null ? Binding.Converter.Convert(value, _prop.ReturnType, Binding.ConverterParameter, CultureInfo.CurrentUICulture) : value;
                if (v == null && Binding.TargetNullValue != null) v = Binding.TargetNullValue;
                if (v != null && !string.IsNullOrEmpty(Binding.StringFormat)) v = string.Format(Binding.StringFormat, v);
            }
            _target.Set(_prop, v, BindableObject.Local, true, false);
        }

        bool Resolve(bool subscribe, out object value)
        {
            value = null;
            var o = Source;
            if (o == null) return false;
            for (int i = 0; i < _parts.Length; i++)
            {
                if (subscribe && o is INotifyPropertyChanged npc)
                {
                    var name = _parts[i];
                    PropertyChangedEventHandler h = (s, e) => { if (!_writing && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)) Apply(); };
                    npc.PropertyChanged += h;
                    _subs.Add((npc, h));
                }
                if (!Reflect.TryGet(o, _parts[i], out o)) return false;
                if (o == null && i < _parts.Length - 1) return false;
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
            if (Binding.Converter != null) v = Binding.Converter.ConvertBack(v, type, Binding.ConverterParameter, CultureInfo.CurrentUICulture);
            try { v = TypeConv.Convert(v, type); } catch { return; }
            _writing = true;
            try { if (bp != null) ((BindableObject)o).SetValue(bp, v); else pi.SetValue(o, v); }
            finally { _writing = false; }
        }
    }

    static class Reflect
    {
        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> _props = new ConcurrentDictionary<(Type, string), PropertyInfo>();
        static readonly ConcurrentDictionary<(Type, string), BindableProperty> _bps = new ConcurrentDictionary<(Type, string), BindableProperty>();

        public static PropertyInfo Prop(Type t, string name) => _props.GetOrAdd((t, name), k =>
        {
            for (var x = k.Item1; x != null; x = x.BaseType)
            {
                var p = x.GetProperty(k.Item2, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        });

        public static BindableProperty FindProperty(Type t, string name) => _bps.GetOrAdd((t, name), k =>
        {
            for (var x = k.Item1; x != null; x = x.BaseType)
            {
                var f = x.GetField(k.Item2 + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && f.GetValue(null) is BindableProperty bp) return bp;
            }
            return null;
        });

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
            if (type.IsInstanceOfType(value)) return value;
            var u = Nullable.GetUnderlyingType(type) ?? type;
            if (u.IsInstanceOfType(value)) return value;
            if (value is string s) return FromString(s, u);
            if (u == typeof(string)) return value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
            if (u.IsEnum) return Enum.ToObject(u, value);
            var op = FindImplicit(u, value.GetType());
            if (op != null) return op.Invoke(null, new[] { value });
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(u)) return System.Convert.ChangeType(value, u, CultureInfo.InvariantCulture);
            throw new InvalidCastException($"Cannot convert {value.GetType()} to {type}");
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
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t == typeof(double) || t == typeof(float) || t == typeof(decimal))
            {
                if (double.TryParse(s, NumberStyles.Float, inv, out var d)) return System.Convert.ChangeType(d, t, inv);
                if (Enum.TryParse<NamedSize>(s, true, out var ns)) return System.Convert.ChangeType(Device.GetNamedSize(ns, typeof(Label)), t, inv);
            }
            if (t.IsPrimitive) return System.Convert.ChangeType(s, t, inv);
            if (t == typeof(Color)) return Color.Parse(s);
            if (t == typeof(Thickness)) return Thickness.Parse(s);
            if (t == typeof(GridLength)) return GridLength.Parse(s);
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
            if (t == typeof(DateTime)) return DateTime.Parse(s, inv);
            if (typeof(ImageSource).IsAssignableFrom(t))
            {
                if (t == typeof(FileImageSource)) return new FileImageSource { File = s };
                return ImageSource.FromString(s);
            }
            if (typeof(WebViewSource).IsAssignableFrom(t)) return new UrlWebViewSource { Url = s };
            var member = (MemberInfo)t.GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)
                ?? t.GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (member is FieldInfo fi && t.IsAssignableFrom(fi.FieldType)) return fi.GetValue(null);
            if (member is PropertyInfo pi && t.IsAssignableFrom(pi.PropertyType)) return pi.GetValue(null);
            var op = FindImplicit(t, typeof(string));
            if (op != null) return op.Invoke(null, new object[] { s });
            var conv = TypeDescriptor.GetConverter(t);
            if (conv != null && conv.CanConvertFrom(typeof(string))) return conv.ConvertFromInvariantString(s);
            throw new FormatException($"Cannot convert \"{s}\" to {t}");
        }
    }
}
