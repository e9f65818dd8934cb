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
            BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode, propertyChanged: changed);
    }

    public sealed class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BP.Make<VisualElement, bool>("IsVisible", true);
        public static readonly BindableProperty IsEnabledProperty = BP.Make<VisualElement, bool>("IsEnabled", true);
        public static readonly BindableProperty OpacityProperty = BP.Make<VisualElement, double>("Opacity", 1.0);
        public static readonly BindableProperty BackgroundColorProperty = BP.Make<VisualElement, Color>("BackgroundColor", Color.Default);
        public static readonly BindableProperty HeightRequestProperty = BP.Make<VisualElement, double>("HeightRequest", -1.0);
        public static readonly BindableProperty WidthRequestProperty = BP.Make<VisualElement, double>("WidthRequest", -1.0);
        public static readonly BindableProperty MinimumHeightRequestProperty = BP.Make<VisualElement, double>("MinimumHeightRequest", -1.0);
        public static readonly BindableProperty MinimumWidthRequestProperty = BP.Make<VisualElement, double>("MinimumWidthRequest", -1.0);
        public static readonly BindableProperty InputTransparentProperty = BP.Make<VisualElement, bool>("InputTransparent");
        public static readonly BindableProperty RotationProperty = BP.Make<VisualElement, double>("Rotation");
        public static readonly BindableProperty ScaleProperty = BP.Make<VisualElement, double>("Scale", 1.0);
        public static readonly BindableProperty TranslationXProperty = BP.Make<VisualElement, double>("TranslationX");
        public static readonly BindableProperty TranslationYProperty = BP.Make<VisualElement, double>("TranslationY");
        public static readonly BindableProperty StyleProperty = BP.Make<VisualElement, Style>("Style", null, BindingMode.OneWay, (b, o, n) =>
        {
            ((Style)o)?.Unapply(b, ExplicitStyle);
            ((Style)n)?.Apply(b, ExplicitStyle);
        });

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public double Width => -1;
        public double Height => -1;
        public double X => 0;
        public double Y => 0;

        ResourceDictionary _resources;
        public ResourceDictionary Resources { get => _resources ?? (_resources = new ResourceDictionary()); set => _resources = value; }
        internal bool HasResources => _resources != null;

        INavigation _navigation;
        public INavigation Navigation => _navigation ?? (_navigation = new NavigationProxy(this));

        public bool IsFocused { get; private set; }
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;
        public bool Focus() { IsFocused = true; Focused?.Invoke(this, new FocusEventArgs(this, true)); return true; }
        public void Unfocus() { IsFocused = false; Unfocused?.Invoke(this, new FocusEventArgs(this, false)); }

        Style _implicitStyle;
        internal override void RefreshImplicitStyle()
        {
            Style found = null;
            for (var t = GetType(); t != null && t != typeof(Element) && found == null; t = t.BaseType)
                if (TryFindResource(t.FullName, out var o) && o is Style s && (t == GetType() || s.ApplyToDerivedTypes)) found = s;
            if (found == _implicitStyle) return;
            _implicitStyle?.Unapply(this, ImplicitStyle);
            _implicitStyle = found;
            found?.Apply(this, ImplicitStyle);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BP.Make<View, Thickness>("Margin");
        public static readonly BindableProperty HorizontalOptionsProperty = BP.Make<View, LayoutOptions>("HorizontalOptions", LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BP.Make<View, LayoutOptions>("VerticalOptions", LayoutOptions.Fill);
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
        protected View() { GestureRecognizers = new ElementCollection<IGestureRecognizer>(this); }
        internal override IEnumerable<Element> ChildElements => LogicalChildren.Concat(GestureRecognizers.OfType<Element>());
    }

    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BP.Make<Layout, Thickness>("Padding");
        public static readonly BindableProperty IsClippedToBoundsProperty = BP.Make<Layout, bool>("IsClippedToBounds");
        public static readonly BindableProperty CascadeInputTransparentProperty = BP.Make<Layout, bool>("CascadeInputTransparent", true);
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsClippedToBounds { get => (bool)GetValue(IsClippedToBoundsProperty); set => SetValue(IsClippedToBoundsProperty, value); }
        public bool CascadeInputTransparent { get => (bool)GetValue(CascadeInputTransparentProperty); set => SetValue(CascadeInputTransparentProperty, value); }
        public event EventHandler LayoutChanged;
        public void ForceLayout() { }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        readonly ElementCollection<T> _children;
        protected Layout() { _children = CreateChildren(); }
        private protected virtual ElementCollection<T> CreateChildren() => new ElementCollection<T>(this);
        public IList<T> Children => _children;
        public override IEnumerable<Element> LogicalChildren => _children;
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BP.Make<StackLayout, StackOrientation>("Orientation");
        public static readonly BindableProperty SpacingProperty = BP.Make<StackLayout, double>("Spacing", 6.0);
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public sealed class RowDefinition { public GridLength Height { get; set; } = GridLength.Star; }
    public sealed class ColumnDefinition { public GridLength Width { get; set; } = GridLength.Star; }
    public sealed class RowDefinitionCollection : List<RowDefinition> { }
    public sealed class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BP.Make<Grid, double>("RowSpacing", 6.0);
        public static readonly BindableProperty ColumnSpacingProperty = BP.Make<Grid, double>("ColumnSpacing", 6.0);
        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
        }

        sealed class GridChildren : ElementCollection<View>, IGridList<View>
        {
            public GridChildren(Element owner) : base(owner) { }
            public void Add(View view, int left, int top) => Add(view, left, left + 1, top, top + 1);
            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left); SetRow(view, top);
                SetColumnSpan(view, Math.Max(1, right - left)); SetRowSpan(view, Math.Max(1, bottom - top));
                Add(view);
            }
        }

        private protected override ElementCollection<View> CreateChildren() => new GridChildren(this);
        public new IGridList<View> Children => (IGridList<View>)base.Children;
    }

    public sealed class Constraint
    {
        public ConstraintType Type { get; private set; }
        public double Factor { get; private set; } = 1;
        public double ConstantValue { get; private set; }
        public string Property { get; private set; }
        public View View { get; private set; }
        internal Func<RelativeLayout, double> Measure;
        public static Constraint Constant(double size) => new Constraint { Type = ConstraintType.Constant, ConstantValue = size, Measure = _ => size };
        public static Constraint RelativeToParent(Func<RelativeLayout, double> measure) => new Constraint { Type = ConstraintType.RelativeToParent, Measure = measure };
        public static Constraint RelativeToView(View view, Func<RelativeLayout, View, double> measure) => new Constraint { Type = ConstraintType.RelativeToView, View = view, Measure = p => measure(p, view) };
        internal static Constraint FromExpression(ConstraintType type, string property, double factor, double constant)
            => new Constraint { Type = type, Property = property, Factor = factor, ConstantValue = constant, Measure = _ => constant };
    }

    public sealed class ConstraintExpression : Xaml.IMarkupExtension
    {
        public ConstraintType Type { get; set; }
        public string Property { get; set; }
        public double Factor { get; set; } = 1;
        public double Constant { get; set; }
        public string ElementName { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider) => Constraint.FromExpression(Type, Property, Factor, Constant);
    }

    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty XConstraintProperty = BindableProperty.CreateAttached("XConstraint", typeof(Constraint), typeof(RelativeLayout));
        public static readonly BindableProperty YConstraintProperty = BindableProperty.CreateAttached("YConstraint", typeof(Constraint), typeof(RelativeLayout));
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout));
        public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout));
        public static Constraint GetXConstraint(BindableObject b) => (Constraint)b.GetValue(XConstraintProperty);
        public static Constraint GetYConstraint(BindableObject b) => (Constraint)b.GetValue(YConstraintProperty);
        public static Constraint GetWidthConstraint(BindableObject b) => (Constraint)b.GetValue(WidthConstraintProperty);
        public static Constraint GetHeightConstraint(BindableObject b) => (Constraint)b.GetValue(HeightConstraintProperty);
        public static void SetXConstraint(BindableObject b, Constraint value) => b.SetValue(XConstraintProperty, value);
        public static void SetYConstraint(BindableObject b, Constraint value) => b.SetValue(YConstraintProperty, value);
        public static void SetWidthConstraint(BindableObject b, Constraint value) => b.SetValue(WidthConstraintProperty, value);
        public static void SetHeightConstraint(BindableObject b, Constraint value) => b.SetValue(HeightConstraintProperty, value);

        public interface IRelativeList<T> : IList<T> where T : View
        {
            void Add(T view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null);
        }

        sealed class RelativeChildren : ElementCollection<View>, IRelativeList<View>
        {
            public RelativeChildren(Element owner) : base(owner) { }
            public void Add(View view, Constraint x = null, Constraint y = null, Constraint width = null, Constraint height = null)
            {
                SetXConstraint(view, x); SetYConstraint(view, y); SetWidthConstraint(view, width); SetHeightConstraint(view, height);
                Add(view);
            }
        }

        private protected override ElementCollection<View> CreateChildren() => new RelativeChildren(this);
        public new IRelativeList<View> Children => (IRelativeList<View>)base.Children;
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Make<ContentView, View>("Content", null, BindingMode.OneWay, (b, o, n) => ((Element)b).Adopt((Element)o, (Element)n));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new[] { Content };
    }

    public class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BP.Make<Frame, Color>("BorderColor", Color.Default);
        public static readonly BindableProperty HasShadowProperty = BP.Make<Frame, bool>("HasShadow", true);
        public static readonly BindableProperty CornerRadiusProperty = BP.Make<Frame, float>("CornerRadius", -1f);
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public sealed class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BP.Make<ScrollView, View>("Content", null, BindingMode.OneWay, (b, o, n) => ((Element)b).Adopt((Element)o, (Element)n));
        public static readonly BindableProperty OrientationProperty = BP.Make<ScrollView, ScrollOrientation>("Orientation");
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BP.Make<ScrollView, ScrollBarVisibility>("HorizontalScrollBarVisibility");
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BP.Make<ScrollView, ScrollBarVisibility>("VerticalScrollBarVisibility");
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
        public event EventHandler<ScrolledEventArgs> Scrolled;
        public Task ScrollToAsync(double x, double y, bool animated) { ScrollX = x; ScrollY = y; Scrolled?.Invoke(this, new ScrolledEventArgs(x, y)); return Task.CompletedTask; }
        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated) => Task.CompletedTask;
        public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new[] { Content };
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BP.Make<Label, string>("Text");
        public static readonly BindableProperty TextColorProperty = BP.Make<Label, Color>("TextColor", Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Make<Label, double>("FontSize", 14.0);
        public static readonly BindableProperty FontAttributesProperty = BP.Make<Label, FontAttributes>("FontAttributes");
        public static readonly BindableProperty FontFamilyProperty = BP.Make<Label, string>("FontFamily");
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Make<Label, TextAlignment>("HorizontalTextAlignment");
        public static readonly BindableProperty VerticalTextAlignmentProperty = BP.Make<Label, TextAlignment>("VerticalTextAlignment");
        public static readonly BindableProperty LineBreakModeProperty = BP.Make<Label, LineBreakMode>("LineBreakMode", LineBreakMode.WordWrap);
        public static readonly BindableProperty MaxLinesProperty = BP.Make<Label, int>("MaxLines", -1);
        public static readonly BindableProperty TextDecorationsProperty = BP.Make<Label, TextDecorations>("TextDecorations");
        public static readonly BindableProperty LineHeightProperty = BP.Make<Label, double>("LineHeight", -1.0);
        public static readonly BindableProperty PaddingProperty = BP.Make<Label, Thickness>("Padding");
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public double LineHeight { get => (double)GetValue(LineHeightProperty); set => SetValue(LineHeightProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BP.Make<Button, string>("Text");
        public static readonly BindableProperty TextColorProperty = BP.Make<Button, Color>("TextColor", Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Make<Button, double>("FontSize", 14.0);
        public static readonly BindableProperty FontAttributesProperty = BP.Make<Button, FontAttributes>("FontAttributes");
        public static readonly BindableProperty FontFamilyProperty = BP.Make<Button, string>("FontFamily");
        public static readonly BindableProperty CommandProperty = BP.Make<Button, ICommand>("Command");
        public static readonly BindableProperty CommandParameterProperty = BP.Make<Button, object>("CommandParameter");
        public static readonly BindableProperty ImageSourceProperty = BP.Make<Button, ImageSource>("ImageSource");
        public static readonly BindableProperty ImageProperty = ImageSourceProperty;
        public static readonly BindableProperty BorderColorProperty = BP.Make<Button, Color>("BorderColor", Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BP.Make<Button, double>("BorderWidth", -1.0);
        public static readonly BindableProperty CornerRadiusProperty = BP.Make<Button, int>("CornerRadius", -1);
        public static readonly BindableProperty PaddingProperty = BP.Make<Button, Thickness>("Padding");
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public FileImageSource Image { get => GetValue(ImageSourceProperty) as FileImageSource; set => SetValue(ImageSourceProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public event EventHandler Clicked;
        public event EventHandler Pressed;
        public event EventHandler Released;

        public void SendClicked()
        {
            var cmd = Command;
            var param = CommandParameter;
            if (!IsEnabled || (cmd != null && !cmd.CanExecute(param))) return;
            Clicked?.Invoke(this, EventArgs.Empty);
            cmd?.Execute(param);
        }
        public void SendPressed() => Pressed?.Invoke(this, EventArgs.Empty);
        public void SendReleased() => Released?.Invoke(this, EventArgs.Empty);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public abstract class InputView : View
    {
        public static readonly BindableProperty TextProperty = BP.Make<InputView, string>("Text", null, BindingMode.TwoWay,
            (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty PlaceholderProperty = BP.Make<InputView, string>("Placeholder");
        public static readonly BindableProperty PlaceholderColorProperty = BP.Make<InputView, Color>("PlaceholderColor", Color.Default);
        public static readonly BindableProperty TextColorProperty = BP.Make<InputView, Color>("TextColor", Color.Default);
        public static readonly BindableProperty FontSizeProperty = BP.Make<InputView, double>("FontSize", 14.0);
        public static readonly BindableProperty FontAttributesProperty = BP.Make<InputView, FontAttributes>("FontAttributes");
        public static readonly BindableProperty FontFamilyProperty = BP.Make<InputView, string>("FontFamily");
        public static readonly BindableProperty KeyboardProperty = BP.Make<InputView, Keyboard>("Keyboard", Keyboard.Default);
        public static readonly BindableProperty MaxLengthProperty = BP.Make<InputView, int>("MaxLength", int.MaxValue);
        public static readonly BindableProperty IsReadOnlyProperty = BP.Make<InputView, bool>("IsReadOnly");
        public static readonly BindableProperty IsSpellCheckEnabledProperty = BP.Make<InputView, bool>("IsSpellCheckEnabled", true);
        public static readonly BindableProperty IsTextPredictionEnabledProperty = BP.Make<InputView, bool>("IsTextPredictionEnabled", true);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public bool IsSpellCheckEnabled { get => (bool)GetValue(IsSpellCheckEnabledProperty); set => SetValue(IsSpellCheckEnabledProperty, value); }
        public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler Completed;
        public virtual void SendCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BP.Make<Entry, bool>("IsPassword");
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BP.Make<Entry, TextAlignment>("HorizontalTextAlignment");
        public static readonly BindableProperty VerticalTextAlignmentProperty = BP.Make<Entry, TextAlignment>("VerticalTextAlignment", TextAlignment.Center);
        public static readonly BindableProperty ReturnTypeProperty = BP.Make<Entry, ReturnType>("ReturnType");
        public static readonly BindableProperty ReturnCommandProperty = BP.Make<Entry, ICommand>("ReturnCommand");
        public static readonly BindableProperty ReturnCommandParameterProperty = BP.Make<Entry, object>("ReturnCommandParameter");
        public static readonly BindableProperty ClearButtonVisibilityProperty = BP.Make<Entry, ClearButtonVisibility>("ClearButtonVisibility");
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }
        public object ReturnCommandParameter { get => GetValue(ReturnCommandParameterProperty); set => SetValue(ReturnCommandParameterProperty, value); }
        public ClearButtonVisibility ClearButtonVisibility { get => (ClearButtonVisibility)GetValue(ClearButtonVisibilityProperty); set => SetValue(ClearButtonVisibilityProperty, value); }
        public int CursorPosition { get; set; }
        public int SelectionLength { get; set; }
        public override void SendCompleted()
        {
            base.SendCompleted();
            if (ReturnCommand?.CanExecute(ReturnCommandParameter) == true) ReturnCommand.Execute(ReturnCommandParameter);
        }
    }

    public class Editor : InputView
    {
        public static readonly BindableProperty AutoSizeProperty = BP.Make<Editor, EditorAutoSizeOption>("AutoSize");
        public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BP.Make<Image, ImageSource>("Source");
        public static readonly BindableProperty AspectProperty = BP.Make<Image, Aspect>("Aspect");
        public static readonly BindableProperty IsOpaqueProperty = BP.Make<Image, bool>("IsOpaque");
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public bool IsOpaque { get => (bool)GetValue(IsOpaqueProperty); set => SetValue(IsOpaqueProperty, value); }
        public bool IsLoading => false;
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BP.Make<BoxView, Color>("Color", Color.Default);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BP.Make<ActivityIndicator, bool>("IsRunning");
        public static readonly BindableProperty ColorProperty = BP.Make<ActivityIndicator, Color>("Color", Color.Default);
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BP.Make<CheckBox, bool>("IsChecked", false, BindingMode.TwoWay,
            (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public static readonly BindableProperty ColorProperty = BP.Make<CheckBox, Color>("Color", Color.Default);
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BP.Make<Switch, bool>("IsToggled", false, BindingMode.TwoWay,
            (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = BP.Make<Switch, Color>("OnColor", Color.Default);
        public static readonly BindableProperty ThumbColorProperty = BP.Make<Switch, Color>("ThumbColor", Color.Default);
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public abstract class WebViewSource
    {
        public static implicit operator WebViewSource(string url) => url == null ? null : new UrlWebViewSource { Url = url };
        public static implicit operator WebViewSource(Uri url) => url == null ? null : new UrlWebViewSource { Url = url.AbsoluteUri };
    }

    public class UrlWebViewSource : WebViewSource
    {
        public string Url { get; set; }
        public override bool Equals(object obj) => obj is UrlWebViewSource u && u.Url == Url;
        public override int GetHashCode() => Url?.GetHashCode() ?? 0;
        public override string ToString() => Url;
    }

    public class HtmlWebViewSource : WebViewSource
    {
        public string Html { get; set; }
        public string BaseUrl { get; set; }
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
        public static readonly BindableProperty SourceProperty = BP.Make<WebView, WebViewSource>("Source");
        public static readonly BindableProperty CanGoBackProperty = BP.Make<WebView, bool>("CanGoBack");
        public static readonly BindableProperty CanGoForwardProperty = BP.Make<WebView, bool>("CanGoForward");
        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public bool CanGoBack { get => (bool)GetValue(CanGoBackProperty); set => SetValue(CanGoBackProperty, value); }
        public bool CanGoForward { get => (bool)GetValue(CanGoForwardProperty); set => SetValue(CanGoForwardProperty, value); }
        public event EventHandler<WebNavigatingEventArgs> Navigating;
        public event EventHandler<WebNavigatedEventArgs> Navigated;
        public event EventHandler GoBackRequested;
        public event EventHandler GoForwardRequested;
        public event EventHandler ReloadRequested;
        public void GoBack() => GoBackRequested?.Invoke(this, EventArgs.Empty);
        public void GoForward() => GoForwardRequested?.Invoke(this, EventArgs.Empty);
        public void Reload() => ReloadRequested?.Invoke(this, EventArgs.Empty);
        public void Eval(string script) => Internals.Host.EvaluateJavaScript?.Invoke(this, script);
        public Task<string> EvaluateJavaScriptAsync(string script) => Internals.Host.EvaluateJavaScript?.Invoke(this, script) ?? Task.FromResult<string>(null);
        public void SendNavigating(WebNavigatingEventArgs args) => Navigating?.Invoke(this, args);
        public void SendNavigated(WebNavigatedEventArgs args) => Navigated?.Invoke(this, args);
    }
}
