// Stand-in for Xamarin.Forms: visual elements, layouts and controls (values are stored, nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    static class BP
    {
        public static BindableProperty Make<TOwner, T>(string name, object defaultValue = null, BindingMode mode = BindingMode.OneWay,
            BindableProperty.BindingPropertyChangedDelegate changed = null) => BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode, changed);
        public static BindableProperty Content<TOwner>() => Make<TOwner, View>("Content", null, BindingMode.OneWay, (b, o, n) => ((Element)b).Adopt((Element)o, (Element)n));
        public static IEnumerable<Element> One(Element e) => e == null ? Enumerable.Empty<Element>() : new[] { e };
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BP.Make<VisualElement, bool>("IsVisible", true);
        public static readonly BindableProperty OpacityProperty = BP.Make<VisualElement, double>("Opacity", 1.0);
        public static readonly BindableProperty BackgroundColorProperty = BP.Make<VisualElement, Color>("BackgroundColor");
        public static readonly BindableProperty HeightRequestProperty = BP.Make<VisualElement, double>("HeightRequest", -1.0);
        public static readonly BindableProperty StyleProperty = BP.Make<VisualElement, Style>("Style", null, BindingMode.OneWay, (b, o, n) =>
        {
            ((Style)o)?.Unapply(b, ExplicitStyle);
            ((Style)n)?.Apply(b, ExplicitStyle);
        });
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public bool IsEnabled { get; set; } = true;
        public bool InputTransparent { get; set; }
        public double WidthRequest { get; set; } = -1;
        public double Rotation { get; set; }

        ResourceDictionary _resources;
        public ResourceDictionary Resources { get => _resources ?? (_resources = new ResourceDictionary()); set => _resources = value; }
        internal bool HasResources => _resources != null;
        INavigation _navigation;
        public INavigation Navigation => _navigation ?? (_navigation = new NavigationProxy(this));

        Style _implicitStyle;
        internal override void RefreshImplicitStyle()
        {
            var found = TryFindResource(GetType().FullName, out var o) ? o as Style : null;
            if (found == _implicitStyle) return;
            _implicitStyle?.Unapply(this, ImplicitStyle);
            _implicitStyle = found;
            found?.Apply(this, ImplicitStyle);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BP.Make<View, LayoutOptions>("HorizontalOptions", LayoutOptions.Fill);
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Fill;
        public Thickness Margin { get; set; }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
        protected View() { GestureRecognizers = new ElementCollection<IGestureRecognizer>(this); }
        internal override IEnumerable<Element> ChildElements => LogicalChildren.Concat(GestureRecognizers.OfType<Element>());
    }

    public abstract class Layout : View
    {
        public Thickness Padding { get; set; }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        public IList<T> Children { get; }
        protected Layout() { Children = CreateChildren(); }
        private protected virtual ElementCollection<T> CreateChildren() => new ElementCollection<T>(this);
        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; } = 6;
    }

    public sealed class RowDefinition { public GridLength Height { get; set; } = GridLength.Star; }
    public sealed class ColumnDefinition { public GridLength Width { get; set; } = GridLength.Star; }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BP.Make<Grid, int>("Row");
        public static readonly BindableProperty ColumnProperty = BP.Make<Grid, int>("Column");
        public static readonly BindableProperty RowSpanProperty = BP.Make<Grid, int>("RowSpan", 1);
        public static readonly BindableProperty ColumnSpanProperty = BP.Make<Grid, int>("ColumnSpan", 1);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
        public double RowSpacing { get; set; } = 6;
        public double ColumnSpacing { get; set; } = 6;
        public List<RowDefinition> RowDefinitions { get; set; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; set; } = new List<ColumnDefinition>();
        private protected override ElementCollection<View> CreateChildren() => new GridChildren(this);
        public new GridChildren Children => (GridChildren)base.Children;

        public sealed class GridChildren : ElementCollection<View>
        {
            internal GridChildren(Element owner) : base(owner) { }
            public void Add(View view, int left, int top) => Add(view, left, left + 1, top, top + 1);
            /// <summary>
            /// Spans below one are raised to one here, whereas Xamarin.Forms throws
            /// ArgumentOutOfRangeException in these cases: a negative left or top, right not
            /// greater than left, or bottom not greater than top.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left); SetRow(view, top); SetColumnSpan(view, Math.Max(1, right - left)); SetRowSpan(view, Math.Max(1, bottom - top));
                Add(view);
            }
        }
    }

    public sealed class Constraint
    {
        public ConstraintType Type { get; private set; }
        public double Factor { get; private set; }
        public string Property { get; private set; }
        internal static Constraint FromExpression(ConstraintType type, string property, double factor) => new Constraint { Type = type, Property = property, Factor = factor };
    }

    /// <summary>
    /// Unlike Xamarin.Forms, there are no Constant or ElementName properties, so a Constant
    /// constraint carries no value and RelativeToView names no view.
    /// </summary>
    public sealed class ConstraintExpression : Xaml.IMarkupExtension
    {
        public ConstraintType Type { get; set; }
        public string Property { get; set; }
        public double Factor { get; set; } = 1;
        public object ProvideValue(IServiceProvider serviceProvider) => Constraint.FromExpression(Type, Property, Factor);
    }

    /// <summary>
    /// Children is a plain collection without the constraint-taking Add overloads of Xamarin.Forms,
    /// and the constraint properties are only stored.
    /// </summary>
    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty XConstraintProperty = BP.Make<RelativeLayout, Constraint>("XConstraint");
        public static readonly BindableProperty YConstraintProperty = BP.Make<RelativeLayout, Constraint>("YConstraint");
        public static readonly BindableProperty WidthConstraintProperty = BP.Make<RelativeLayout, Constraint>("WidthConstraint");
        public static readonly BindableProperty HeightConstraintProperty = BP.Make<RelativeLayout, Constraint>("HeightConstraint");
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Content<ContentView>();
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => BP.One(Content);
    }

    public class Frame : ContentView
    {
        public Color BorderColor { get; set; }
        public bool HasShadow { get; set; } = true;
        public float CornerRadius { get; set; } = -1;
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Content<ScrollView>();
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => BP.One(Content);
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BP.Make<Label, string>("Text");
        public static readonly BindableProperty TextColorProperty = BP.Make<Label, Color>("TextColor");
        public static readonly BindableProperty FontSizeProperty = BP.Make<Label, double>("FontSize", 14.0);
        public static readonly BindableProperty FontAttributesProperty = BP.Make<Label, FontAttributes>("FontAttributes");
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
        public LineBreakMode LineBreakMode { get; set; } = LineBreakMode.WordWrap;
    }

    public class Button : View
    {
        public static readonly BindableProperty CommandProperty = BP.Make<Button, ICommand>("Command");
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get; set; }
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; } = 14;
        public FontAttributes FontAttributes { get; set; }
        public ImageSource ImageSource { get; set; }
        public FileImageSource Image { get => ImageSource as FileImageSource; set => ImageSource = value; }
        public int CornerRadius { get; set; } = -1;
        public Thickness Padding { get; set; }
        public event EventHandler Clicked;

        public void SendClicked()
        {
            var cmd = Command;
            if (!IsEnabled || (cmd != null && !cmd.CanExecute(CommandParameter))) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            cmd?.Execute(CommandParameter);
        }
    }

    public abstract class InputView : View
    {
        public static readonly BindableProperty TextProperty = BP.Make<InputView, string>("Text", null, BindingMode.TwoWay);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; } = 14;
    }

    public class Entry : InputView
    {
        public bool IsPassword { get; set; }
    }

    public enum EditorAutoSizeOption { Disabled, TextChanges }
    public class Editor : InputView { public EditorAutoSizeOption AutoSize { get; set; } }
    /// <summary>
    /// Has no IsChecked property or CheckedChanged event, unlike the Xamarin.Forms CheckBox.
    /// </summary>
    public class CheckBox : View { }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BP.Make<Image, ImageSource>("Source");
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    }

    /// <summary>
    /// Has no Color or CornerRadius properties, unlike the Xamarin.Forms BoxView.
    /// </summary>
    public class BoxView : View { }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BP.Make<ActivityIndicator, bool>("IsRunning");
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get; set; }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public abstract class WebViewSource
    {
        public static implicit operator WebViewSource(string url) => url == null ? null : new UrlWebViewSource { Url = url };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
    }

    public class WebNavigationEventArgs : EventArgs
    {
        protected WebNavigationEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) { NavigationEvent = navigationEvent; Source = source; Url = url; }
        public WebNavigationEvent NavigationEvent { get; }
        public WebViewSource Source { get; }
        public string Url { get; }
    }

    public class WebNavigatingEventArgs : WebNavigationEventArgs
    {
        public WebNavigatingEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url) : base(navigationEvent, source, url) { }
        public bool Cancel { get; set; }
    }

    public class WebNavigatedEventArgs : WebNavigationEventArgs
    {
        public WebNavigatedEventArgs(WebNavigationEvent navigationEvent, WebViewSource source, string url, WebNavigationResult result) : base(navigationEvent, source, url) { Result = result; }
        public WebNavigationResult Result { get; }
    }

    public class WebView : View
    {
        /// <summary>
        /// Source is a plain property here, so setting it raises neither Navigating nor Navigated.
        /// Those fire only through SendNavigating and SendNavigated.
        /// </summary>
        public WebViewSource Source { get; set; }
        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;
        /// <summary>
        /// Does nothing here, whereas Xamarin.Forms navigates the web view back in its history.
        /// </summary>
        public void GoBack() { }
        /// <summary>
        /// With no Host.EvaluateJavaScript handler, the result is null at once, whereas
        /// Xamarin.Forms runs the script in the platform web view.
        /// </summary>
        public Task<string> EvaluateJavaScriptAsync(string script) => Internals.Host.EvaluateJavaScript?.Invoke(this, script) ?? Task.FromResult<string>(null);
        public void SendNavigating(WebNavigatingEventArgs args) => Navigating?.Invoke(this, args);
        public void SendNavigated(WebNavigatedEventArgs args) => Navigated?.Invoke(this, args);
    }
}
