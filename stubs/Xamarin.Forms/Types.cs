// Stand-in for Xamarin.Forms: value types, enums, commands, Device, DependencyService, MessagingCenter and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum TextAlignment { Start, Center, End }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewSelectionMode { None, Single }
    public enum ListViewCachingStrategy { RetainElement = 0, RecycleElement = 1, RecycleElementAndDataTemplate = 3 }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    [Flags] public enum KeyboardFlags { None = 0, CapitalizeSentence = 1, Spellcheck = 2, Suggestions = 4, CapitalizeWord = 8, CapitalizeCharacter = 16, CapitalizeNone = 32, All = -1 }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum ReturnType { Default, Done, Go, Next, Search, Send }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum LayoutAlignment { Start, Center, End, Fill }
    public enum GridUnitType { Absolute, Star, Auto }
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }
    public enum MasterBehavior { Default, Popover, Split, SplitOnLandscape, SplitOnPortrait }
    public enum WebNavigationEvent { Back = 1, Forward = 2, NewPage = 3, Refresh = 4 }
    public enum WebNavigationResult { Success = 1, Cancel = 2, Timeout = 3, Failure = 4 }
    public enum ToolbarItemOrder { Default, Primary, Secondary }
    public enum DependencyFetchTarget { GlobalInstance, NewInstance }
    public enum ConstraintType { RelativeToParent, RelativeToView, Constant }
    public enum EditorAutoSizeOption { Disabled, TextChanges }

    public struct Color : IEquatable<Color>
    {
        readonly double _r, _g, _b, _a;
        readonly bool _set;
        public Color(double r, double g, double b, double a)
        {
            _r = Clamp(r); _g = Clamp(g); _b = Clamp(b); _a = Clamp(a); _set = true;
        }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double value) : this(value, value, value, 1) { }
        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public double R => _set ? _r : -1;
        public double G => _set ? _g : -1;
        public double B => _set ? _b : -1;
        public double A => _set ? _a : -1;
        public bool IsDefault => !_set;
        public static Color Default => default(Color);
        public static Color Accent { get; set; } = FromUint(0xFF3498DB);

        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b, 1);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromUint(uint argb) => FromRgba((int)((argb >> 16) & 0xff), (int)((argb >> 8) & 0xff), (int)(argb & 0xff), (int)(argb >> 24));
        public Color MultiplyAlpha(double alpha) => new Color(R, G, B, A * alpha);

        public static Color FromHex(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex)) return Default;
            hex = hex.Trim().TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex = "FF" + hex;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return Default;
            return FromUint(v);
        }

        internal static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#")) return FromHex(s);
            if (s.Equals("Default", StringComparison.OrdinalIgnoreCase)) return Default;
            var f = typeof(Color).GetField(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (f != null && f.FieldType == typeof(Color)) return (Color)f.GetValue(null);
            if (s.Equals("Accent", StringComparison.OrdinalIgnoreCase)) return Accent;
            var known = System.Drawing.Color.FromName(s);
            if (known.IsKnownColor) return FromRgba(known.R, known.G, known.B, known.A);
            throw new FormatException($"Cannot convert \"{s}\" to Color");
        }

        public string ToHex() => IsDefault ? "Default" : $"#{(int)Math.Round(A * 255):X2}{(int)Math.Round(R * 255):X2}{(int)Math.Round(G * 255):X2}{(int)Math.Round(B * 255):X2}";
        public bool Equals(Color o) => _set == o._set && _r == o._r && _g == o._g && _b == o._b && _a == o._a;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(_set, _r, _g, _b, _a);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override string ToString() => IsDefault ? "[Color: Default]" : $"[Color: A={A}, R={R}, G={G}, B={B}, Hex={ToHex()}]";

        public static readonly Color Transparent = FromRgba(255, 255, 255, 0), Black = FromUint(0xFF000000), White = FromUint(0xFFFFFFFF),
            Red = FromUint(0xFFFF0000), Green = FromUint(0xFF008000), Blue = FromUint(0xFF0000FF), Gray = FromUint(0xFF808080),
            Silver = FromUint(0xFFC0C0C0), Yellow = FromUint(0xFFFFFF00), Orange = FromUint(0xFFFFA500), Purple = FromUint(0xFF800080),
            Pink = FromUint(0xFFFFC0CB), Brown = FromUint(0xFFA52A2A), LightGray = FromUint(0xFFD3D3D3), DarkGray = FromUint(0xFFA9A9A9),
            Navy = FromUint(0xFF000080), Teal = FromUint(0xFF008080), Lime = FromUint(0xFF00FF00), Aqua = FromUint(0xFF00FFFF),
            Fuchsia = FromUint(0xFFFF00FF), Maroon = FromUint(0xFF800000), Olive = FromUint(0xFF808000), Cyan = FromUint(0xFF00FFFF),
            Magenta = FromUint(0xFFFF00FF), LightBlue = FromUint(0xFFADD8E6), DarkBlue = FromUint(0xFF00008B), DarkRed = FromUint(0xFF8B0000),
            DarkGreen = FromUint(0xFF006400), LightGreen = FromUint(0xFF90EE90), Gold = FromUint(0xFFFFD700), WhiteSmoke = FromUint(0xFFF5F5F5),
            Gainsboro = FromUint(0xFFDCDCDC), LightYellow = FromUint(0xFFFFFFE0), Coral = FromUint(0xFFFF7F50), Crimson = FromUint(0xFFDC143C),
            Indigo = FromUint(0xFF4B0082), Violet = FromUint(0xFFEE82EE), SkyBlue = FromUint(0xFF87CEEB), SteelBlue = FromUint(0xFF4682B4),
            Tomato = FromUint(0xFFFF6347), OrangeRed = FromUint(0xFFFF4500), DodgerBlue = FromUint(0xFF1E90FF), DimGray = FromUint(0xFF696969),
            Beige = FromUint(0xFFF5F5DC), Salmon = FromUint(0xFFFA8072), AliceBlue = FromUint(0xFFF0F8FF), LightCoral = FromUint(0xFFF08080);
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double HorizontalThickness => Left + Right;
        public double VerticalThickness => Top + Bottom;
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        internal static Thickness Parse(string s)
        {
            var p = s.Split(',').Select(x => double.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
            return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1]) : p.Length == 4 ? new Thickness(p[0], p[1], p[2], p[3])
                : throw new FormatException($"Cannot convert \"{s}\" to Thickness");
        }
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false), Center = new LayoutOptions(LayoutAlignment.Center, false),
            End = new LayoutOptions(LayoutAlignment.End, false), Fill = new LayoutOptions(LayoutAlignment.Fill, false),
            StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true), CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true),
            EndAndExpand = new LayoutOptions(LayoutAlignment.End, true), FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(Alignment, Expands);
        public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
    }

    public struct GridLength : IEquatable<GridLength>
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        internal static GridLength Parse(string s)
        {
            s = s.Trim();
            if (s.Equals("auto", StringComparison.OrdinalIgnoreCase)) return Auto;
            if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
        public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(Value, GridUnitType);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? Value + "*" : Value.ToString(CultureInfo.InvariantCulture);
    }

    public class Keyboard
    {
        readonly string _name;
        Keyboard(string name) { _name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Plain { get; } = new Keyboard("Plain");
        public static Keyboard Chat { get; } = new Keyboard("Chat");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Url { get; } = new Keyboard("Url");
        public static Keyboard Create(KeyboardFlags flags) => new Keyboard("Custom:" + flags);
        public override string ToString() => _name;
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = _ => Task.FromResult(stream()) };
        public static ImageSource FromResource(string resource, Assembly sourceAssembly = null) => new FileImageSource { File = resource };
        public static ImageSource FromResource(string resource, Type resolvingType) => new FileImageSource { File = resource };
        public virtual bool IsEmpty => false;
        public static implicit operator ImageSource(string source) => source == null ? null : FromString(source);
        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
        internal static ImageSource FromString(string s) =>
            Uri.TryCreate(s, UriKind.Absolute, out var u) && u.Scheme != "file" ? FromUri(u) : FromFile(s);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public override bool IsEmpty => string.IsNullOrEmpty(File);
        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
        public static implicit operator string(FileImageSource file) => file?.File;
        public override bool Equals(object obj) => obj is FileImageSource f && f.File == File;
        public override int GetHashCode() => File?.GetHashCode() ?? 0;
        public override string ToString() => File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public bool CachingEnabled { get; set; } = true;
        public TimeSpan CacheValidity { get; set; } = TimeSpan.FromDays(1);
        public override bool IsEmpty => Uri == null;
        public override bool Equals(object obj) => obj is UriImageSource u && u.Uri == Uri;
        public override int GetHashCode() => Uri?.GetHashCode() ?? 0;
        public override string ToString() => Uri?.ToString();
    }

    public sealed class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        public override string ToString() => "(stream)";
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;
        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { _canExecute = canExecute; }
        public Command(Action execute, Func<bool> canExecute) : this(execute) { if (canExecute != null) _canExecute = o => canExecute(); }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute(Arg(o))) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute(Arg(o)), o => Valid(o) && canExecute(Arg(o))) { }
        static bool Valid(object o) { try { Arg(o); return true; } catch { return false; } }
        static T Arg(object o) => o is T t ? t : (T)TypeConv.Convert(o, typeof(T));
    }

    public static class Device
    {
        public const string iOS = "iOS", Android = "Android", UWP = "UWP", macOS = "macOS", GTK = "GTK", Tizen = "Tizen", WPF = "WPF";
        public static string RuntimePlatform { get; set; } = Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;
        public static bool IsInvokeRequired => false;
        public static void BeginInvokeOnMainThread(Action action) => action?.Invoke();
        public static Task InvokeOnMainThreadAsync(Action action) { action(); return Task.CompletedTask; }
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Task.FromResult(func());
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => funcTask();
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => funcTask();
        public static void StartTimer(TimeSpan interval, Func<bool> callback) => callback();
        public static void OpenUri(Uri uri) => Internals.Host.OpenUri?.Invoke(uri);
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => GetNamedSize(size, targetElementType);
        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly object _lock = new object();
        static readonly Dictionary<Type, Type> _types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        static readonly Dictionary<Type, object> _created = new Dictionary<Type, object>();

        public static void Register<T>() where T : class => Register<T, T>();
        public static void Register<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface
        {
            lock (_lock) { _types[typeof(TInterface)] = typeof(TImplementation); _singletons.Remove(typeof(TInterface)); }
        }
        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (_lock) { _singletons[typeof(T)] = instance; }
        }
        public static T Resolve<T>(DependencyFetchTarget fallbackFetchTarget = DependencyFetchTarget.GlobalInstance) where T : class => Get<T>(fallbackFetchTarget);
        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (_lock)
            {
                var t = typeof(T);
                if (_singletons.TryGetValue(t, out var single)) return (T)single;
                var impl = _types.TryGetValue(t, out var i) ? i : _types.Values.FirstOrDefault(t.IsAssignableFrom);
                if (impl == null)
                {
                    var inst = _singletons.Values.OfType<T>().FirstOrDefault();
                    if (inst != null) return inst;
                    impl = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                        .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>()).Select(d => d.Implementor).FirstOrDefault(t.IsAssignableFrom);
                    if (impl == null) return null;
                    _types[t] = impl;
                }
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl, true);
                if (!_created.TryGetValue(impl, out var o)) _created[impl] = o = Activator.CreateInstance(impl, true);
                return (T)o;
            }
        }
    }

    public static class MessagingCenter
    {
        sealed class Sub { public WeakReference Subscriber; public string Message; public Type Sender, Args; public Action<object, object> Callback; public object Source; }
        static readonly List<Sub> _subs = new List<Sub>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => Send(sender, message, typeof(TSender), typeof(TArgs), args);
        public static void Send<TSender>(TSender sender, string message) where TSender : class => Send(sender, message, typeof(TSender), null, null);
        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), (s, a) => callback((TSender)s, (TArgs)a), source);
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, (s, a) => callback((TSender)s), source);
        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), typeof(TArgs));
        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), null);

        static void Add(object subscriber, string message, Type sender, Type args, Action<object, object> cb, object source)
        {
            lock (_subs) _subs.Add(new Sub { Subscriber = new WeakReference(subscriber), Message = message, Sender = sender, Args = args, Callback = cb, Source = source });
        }
        static void Remove(object subscriber, string message, Type sender, Type args)
        {
            lock (_subs) _subs.RemoveAll(s => s.Subscriber.Target == subscriber && s.Message == message && s.Sender == sender && s.Args == args);
        }
        static void Send(object sender, string message, Type senderType, Type args, object arg)
        {
            List<Sub> hits;
            lock (_subs)
            {
                _subs.RemoveAll(s => !s.Subscriber.IsAlive);
                hits = _subs.Where(s => s.Message == message && s.Sender == senderType && s.Args == args && (s.Source == null || s.Source == sender)).ToList();
            }
            foreach (var s in hits) s.Callback(sender, arg);
        }
    }

    public class Easing
    {
        readonly Func<double, double> _f;
        public Easing(Func<double, double> easingFunc) { _f = easingFunc; }
        public double Ease(double v) => _f(v);
        public static readonly Easing Linear = new Easing(x => x), SinIn = Linear, SinOut = Linear, SinInOut = Linear, CubicIn = Linear, CubicOut = Linear,
            CubicInOut = Linear, BounceIn = Linear, BounceOut = Linear, SpringIn = Linear, SpringOut = Linear;
        public static implicit operator Easing(Func<double, double> func) => new Easing(func);
    }

    public static class ViewExtensions
    {
        static Task<bool> Done(Action set) { set(); return Task.FromResult(true); }
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) => Done(() => view.Opacity = opacity);
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) => Done(() => view.Scale = scale);
        public static Task<bool> RelScaleTo(this VisualElement view, double dscale, uint length = 250, Easing easing = null) => Done(() => view.Scale += dscale);
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) => Done(() => view.Rotation = rotation);
        public static Task<bool> RelRotateTo(this VisualElement view, double drotation, uint length = 250, Easing easing = null) => Done(() => view.Rotation += drotation);
        public static Task<bool> RotateXTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) => Task.FromResult(true);
        public static Task<bool> RotateYTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) => Task.FromResult(true);
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
            => Done(() => { view.TranslationX = x; view.TranslationY = y; });
        public static void CancelAnimations(this VisualElement view) { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public interface IConfigPlatform { }
    public interface IConfigElement<out T> where T : Element { T Element { get; } }
    public interface IPlatformElementConfiguration<out TPlatform, out TElement> : IConfigElement<TElement> where TPlatform : IConfigPlatform where TElement : Element { }

    sealed class PlatformConfig<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
        public PlatformConfig(TElement element) { Element = element; }
        public TElement Element { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform { }
    public sealed class Android : IConfigPlatform { }
    public sealed class Windows : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    using FormsElement = Xamarin.Forms.Page;

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(Page), false);
        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
        public static IPlatformElementConfiguration<iOS, FormsElement> SetUseSafeArea(this IPlatformElementConfiguration<iOS, FormsElement> config, bool value)
        {
            SetUseSafeArea(config.Element, value);
            return config;
        }
        public static bool UsingSafeArea(this IPlatformElementConfiguration<iOS, FormsElement> config) => GetUseSafeArea(config.Element);
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    using FormsElement = Xamarin.Forms.Application;

    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }

    public static class Application
    {
        public static readonly BindableProperty WindowSoftInputModeAdjustProperty = BindableProperty.Create("WindowSoftInputModeAdjust", typeof(WindowSoftInputModeAdjust), typeof(Application), WindowSoftInputModeAdjust.Pan);
        public static IPlatformElementConfiguration<Android, FormsElement> UseWindowSoftInputModeAdjust(this IPlatformElementConfiguration<Android, FormsElement> config, WindowSoftInputModeAdjust value)
        {
            config.Element.SetValue(WindowSoftInputModeAdjustProperty, value);
            return config;
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public static class Host
    {
        public static Func<Page, string, string, string, string, Task<bool>> Alert;
        public static Func<Page, string, string, string, string, string, Task<string>> Prompt;
        public static Func<Page, string, string, string, string[], Task<string>> ActionSheet;
        public static Func<WebView, string, Task<string>> EvaluateJavaScript;
        public static Action<Uri> OpenUri;
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public PreserveAttribute() { }
        public PreserveAttribute(bool allMembers, bool conditional) { AllMembers = allMembers; Conditional = conditional; }
        public bool AllMembers;
        public bool Conditional;
    }
}
