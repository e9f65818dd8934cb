// Stand-in for Xamarin.Forms: value types, enums, commands, Device, DependencyService, animations and platform configuration.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum TextAlignment { Start, Center, End }
    public enum StackOrientation { Vertical, Horizontal }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewSelectionMode { None, Single }
    public enum ListViewCachingStrategy { RetainElement = 0, RecycleElement = 1 }
    public enum ScrollBarVisibility { Default, Always, Never }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum LayoutAlignment { Start, Center, End, Fill }
    public enum GridUnitType { Absolute, Star, Auto }
    public enum WebNavigationEvent { Back = 1, Forward = 2, NewPage = 3, Refresh = 4 }
    public enum WebNavigationResult { Success = 1, Cancel = 2, Timeout = 3, Failure = 4 }
    public enum ConstraintType { RelativeToParent, RelativeToView, Constant }

    public struct Color : IEquatable<Color>
    {
        readonly double _r, _g, _b, _a;
        readonly bool _set;
        Color(double r, double g, double b, double a) { _r = r; _g = g; _b = b; _a = a; _set = true; }
        public double R => _set ? _r : -1;
        public double G => _set ? _g : -1;
        public double B => _set ? _b : -1;
        public double A => _set ? _a : -1;
        public static Color Default => default(Color);
        static Color FromUint(uint v) => new Color((v >> 16 & 0xff) / 255.0, (v >> 8 & 0xff) / 255.0, (v & 0xff) / 255.0, (v >> 24) / 255.0);

        public static Color FromHex(string hex)
        {
            hex = hex.TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex = "FF" + hex;
            return hex.Length == 8 && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v) ? FromUint(v) : Default;
        }

        public bool Equals(Color o) => _set == o._set && _r == o._r && _g == o._g && _b == o._b && _a == o._a;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(_set, _r, _g, _b, _a);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override string ToString() => _set ? $"[Color: A={A}, R={R}, G={G}, B={B}]" : "[Color: Default]";
        public static readonly Color Transparent = FromUint(0x00FFFFFF), Black = FromUint(0xFF000000), White = FromUint(0xFFFFFFFF),
            Red = FromUint(0xFFFF0000), Gray = FromUint(0xFF808080), Silver = FromUint(0xFFC0C0C0);
    }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        internal static Thickness Parse(string s)
        {
            var p = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return p.Length == 1 ? new Thickness(p[0]) : p.Length == 2 ? new Thickness(p[0], p[1]) : new Thickness(p[0], p[1], p[2], p[3]);
        }
    }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; }
        public bool Expands { get; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false), Center = new LayoutOptions(LayoutAlignment.Center, false),
            Fill = new LayoutOptions(LayoutAlignment.Fill, false), StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true),
            CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true), EndAndExpand = new LayoutOptions(LayoutAlignment.End, true),
            FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);
        internal static GridLength Parse(string s) => s.Equals("auto", StringComparison.OrdinalIgnoreCase) ? Auto
            : s.EndsWith("*") ? new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star)
            : new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
    }

    public abstract class ImageSource
    {
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static implicit operator ImageSource(string source) => source == null ? null
            : Uri.TryCreate(source, UriKind.Absolute, out var u) && u.Scheme != "file" ? FromUri(u) : FromFile(source);
    }

    public sealed class FileImageSource : ImageSource
    {
        public string File { get; set; }
        public static implicit operator FileImageSource(string file) => file == null ? null : new FileImageSource { File = file };
        public override bool Equals(object obj) => obj is FileImageSource f && f.File == File;
        public override int GetHashCode() => File?.GetHashCode() ?? 0;
        public override string ToString() => File;
    }

    public sealed class UriImageSource : ImageSource
    {
        public Uri Uri { get; set; }
        public override bool Equals(object obj) => obj is UriImageSource u && u.Uri == Uri;
        public override int GetHashCode() => Uri?.GetHashCode() ?? 0;
        public override string ToString() => Uri?.ToString();
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;
        /// <summary>
        /// Unlike Xamarin.Forms, this stub does not reject a null execute action, so the failure
        /// only shows when Execute is called.
        /// </summary>
        public Command(Action<object> execute, Func<object, bool> canExecute = null) { _execute = execute; _canExecute = canExecute; }
        public Command(Action execute) : this(o => execute()) { }
        /// <summary>
        /// Handlers are discarded and the event is never raised, and there is no ChangeCanExecute,
        /// so bound controls are not told when CanExecute changes.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute(o is T t ? t : (T)TypeConv.Convert(o, typeof(T)))) { }
    }

    public static class Device
    {
        static readonly double[] Sizes = { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 };
        /// <summary>
        /// The action runs at once on the calling thread, whereas Xamarin.Forms queues it for the
        /// UI thread and returns before it runs.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => action();
        /// <summary>
        /// Sizes come from a fixed table indexed by the enum value, ignoring the element type and
        /// platform that Xamarin.Forms uses to pick them.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType) => Sizes[(int)size];
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> _types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> _created = new Dictionary<Type, object>();
        public static void Register<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface
        {
            lock (_types) _types[typeof(TInterface)] = typeof(TImplementation);
        }
        /// <summary>
        /// Only types added through Register are found, whereas Xamarin.Forms also discovers
        /// implementations marked with the Dependency assembly attribute. Each implementation is
        /// created once and then shared.
        /// </summary>
        public static T Get<T>() where T : class
        {
            lock (_types)
            {
                if (!_types.TryGetValue(typeof(T), out var impl)) return null;
                if (!_created.TryGetValue(impl, out var o)) _created[impl] = o = Activator.CreateInstance(impl, true);
                return (T)o;
            }
        }
    }

    public static class ViewExtensions
    {
        /// <summary>
        /// Opacity changes at once and length is ignored. The task gives true, which in
        /// Xamarin.Forms signals a cancelled animation, whereas a finished one gives false there.
        /// </summary>
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250) { view.Opacity = opacity; return Task.FromResult(true); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public interface IConfigPlatform { }
    public interface IPlatformElementConfiguration<out TPlatform, out TElement> where TPlatform : IConfigPlatform where TElement : Element { TElement Element { get; } }
    sealed class PlatformConfig<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
        public PlatformConfig(TElement element) { Element = element; }
        public TElement Element { get; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(Page), false);
        public static IPlatformElementConfiguration<iOS, Forms.Page> SetUseSafeArea(this IPlatformElementConfiguration<iOS, Forms.Page> config, bool value)
        {
            config.Element.SetValue(UseSafeAreaProperty, value);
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
        public static Func<WebView, string, Task<string>> EvaluateJavaScript;
    }
}
