// Stand-in for Xamarin.Forms: pages, navigation stacks, master-detail, application and modal stack.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) { Page = page; }
        public Page Page { get; }
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BP.Make<Page, string>("Title");
        public static readonly BindableProperty IconImageSourceProperty = BP.Make<Page, ImageSource>("IconImageSource");
        public static readonly BindableProperty IconProperty = IconImageSourceProperty;
        public static readonly BindableProperty BackgroundImageSourceProperty = BP.Make<Page, ImageSource>("BackgroundImageSource");
        public static readonly BindableProperty IsBusyProperty = BP.Make<Page, bool>("IsBusy");
        public static readonly BindableProperty PaddingProperty = BP.Make<Page, Thickness>("Padding");
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public FileImageSource Icon { get => GetValue(IconImageSourceProperty) as FileImageSource; set => SetValue(IconImageSourceProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; }

        public Page() { ToolbarItems = new ElementCollection<ToolbarItem>(this); }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler LayoutChanged;
        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        internal bool HasAppeared { get; private set; }
        internal virtual IEnumerable<Page> ShownChildren => Enumerable.Empty<Page>();
        internal override IEnumerable<Element> ChildElements => LogicalChildren.Concat(ToolbarItems);

        public void SendAppearing()
        {
            if (HasAppeared) return;
            HasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            foreach (var child in ShownChildren.Where(p => p != null).ToList()) child.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!HasAppeared) return;
            foreach (var child in ShownChildren.Where(p => p != null).ToList()) child.SendDisappearing();
            HasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        protected virtual bool OnBackButtonPressed()
        {
            var app = Parent as Application;
            if (app == null || app.MainPage == this || !app.ModalStack.Contains(this)) return false;
            app.PopModal();
            return true;
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();
        public void ForceLayout() { }

        public Task DisplayAlert(string title, string message, string cancel) =>
            Host.Alert?.Invoke(this, title, message, cancel, null) ?? Task.FromResult(false);
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            Host.Alert?.Invoke(this, title, message, accept, cancel) ?? Task.FromResult(false);
        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) =>
            Host.ActionSheet?.Invoke(this, title, cancel, destruction, buttons) ?? Task.FromResult(cancel);
        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null,
            int maxLength = -1, Keyboard keyboard = default(Keyboard), string initialValue = "") =>
            Host.Prompt?.Invoke(this, title, message, accept, cancel, initialValue) ?? Task.FromResult<string>(null);

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformConfig<T, Page>(this);
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BP.Make<ContentPage, View>("Content", null, BindingMode.OneWay, (b, o, n) => ((Element)b).Adopt((Element)o, (Element)n));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => Content == null ? Enumerable.Empty<Element>() : new[] { Content };
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage), null);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null);
        public static readonly BindableProperty BarBackgroundColorProperty = BP.Make<NavigationPage, Color>("BarBackgroundColor", Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BP.Make<NavigationPage, Color>("BarTextColor", Color.Default);
        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);
        public static View GetTitleView(BindableObject page) => (View)page.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject page, View value) => page.SetValue(TitleViewProperty, value);
        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }

        readonly List<Page> _stack = new List<Page>();
        public NavigationPage() { }
        public NavigationPage(Page root) { PushAsync(root); }

        internal IReadOnlyList<Page> Stack => _stack;
        public Page CurrentPage => _stack.LastOrDefault();
        public Page RootPage => _stack.FirstOrDefault();
        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;
        public event EventHandler<NavigationEventArgs> PoppedToRoot;

        public override IEnumerable<Element> LogicalChildren => CurrentPage == null ? Enumerable.Empty<Element>() : new[] { CurrentPage };
        internal override IEnumerable<Element> ChildElements => _stack.Concat<Element>(ToolbarItems);
        internal override IEnumerable<Page> ShownChildren => LogicalChildren.OfType<Page>();

        void Changed() { OnPropertyChanged(nameof(CurrentPage)); OnPropertyChanged(nameof(RootPage)); }

        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (_stack.Contains(page)) throw new InvalidOperationException("Page must not already be in the navigation stack");
            var old = CurrentPage;
            _stack.Add(page);
            page.Parent = this;
            if (HasAppeared) { old?.SendDisappearing(); page.SendAppearing(); }
            Changed();
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated)
        {
            if (_stack.Count <= 1) return Task.FromResult<Page>(null);
            var top = CurrentPage;
            _stack.RemoveAt(_stack.Count - 1);
            if (HasAppeared) { top.SendDisappearing(); CurrentPage.SendAppearing(); }
            top.Parent = null;
            Changed();
            Popped?.Invoke(this, new NavigationEventArgs(top));
            return Task.FromResult(top);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated)
        {
            if (_stack.Count <= 1) return Task.CompletedTask;
            var top = CurrentPage;
            var removed = _stack.Skip(1).ToList();
            _stack.RemoveRange(1, _stack.Count - 1);
            if (HasAppeared) { top.SendDisappearing(); RootPage.SendAppearing(); }
            foreach (var p in removed) p.Parent = null;
            Changed();
            PoppedToRoot?.Invoke(this, new NavigationEventArgs(RootPage));
            return Task.CompletedTask;
        }

        internal void InsertPageBefore(Page page, Page before)
        {
            int i = _stack.IndexOf(before);
            if (i < 0) throw new ArgumentException("before must be in the navigation stack");
            _stack.Insert(i, page);
            page.Parent = this;
            Changed();
        }

        internal void RemovePage(Page page)
        {
            if (page == CurrentPage) { PopAsync(); return; }
            if (_stack.Remove(page)) { page.Parent = null; Changed(); }
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true) return true;
            if (_stack.Count > 1) { PopAsync(); return true; }
            return base.OnBackButtonPressed();
        }
    }

    public class MasterDetailPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BP.Make<MasterDetailPage, bool>("IsPresented", false, BindingMode.TwoWay,
            (b, o, n) => ((MasterDetailPage)b).IsPresentedChanged?.Invoke(b, EventArgs.Empty));
        public static readonly BindableProperty IsGestureEnabledProperty = BP.Make<MasterDetailPage, bool>("IsGestureEnabled", true);
        public static readonly BindableProperty MasterBehaviorProperty = BP.Make<MasterDetailPage, MasterBehavior>("MasterBehavior");
        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public bool IsGestureEnabled { get => (bool)GetValue(IsGestureEnabledProperty); set => SetValue(IsGestureEnabledProperty, value); }
        public MasterBehavior MasterBehavior { get => (MasterBehavior)GetValue(MasterBehaviorProperty); set => SetValue(MasterBehaviorProperty, value); }
        public event EventHandler IsPresentedChanged;

        Page _master, _detail;
        public Page Master { get => _master; set => Swap(ref _master, value); }
        public Page Detail { get => _detail; set => Swap(ref _detail, value); }

        void Swap(ref Page field, Page value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            var old = field;
            if (old == value) return;
            if (HasAppeared) old?.SendDisappearing();
            field = value;
            Adopt(old, value);
            if (HasAppeared) value?.SendAppearing();
            OnPropertyChanged(name);
        }

        public override IEnumerable<Element> LogicalChildren => new Element[] { _master, _detail }.Where(p => p != null);
        internal override IEnumerable<Page> ShownChildren => LogicalChildren.OfType<Page>();

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented) { IsPresented = false; return true; }
            if (Detail?.SendBackButtonPressed() == true) return true;
            return base.OnBackButtonPressed();
        }
    }

    public class Application : Element
    {
        public static Application Current { get; set; }
        public Application() { Current = this; }

        Page _mainPage;
        readonly List<Page> _modal = new List<Page>();
        ResourceDictionary _resources;
        public ResourceDictionary Resources { get => _resources ?? (_resources = new ResourceDictionary()); set { _resources = value; if (ResourceDictionary.ImplicitStyles > 0) RefreshStylesDeep(); } }
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public Task SavePropertiesAsync() => Task.CompletedTask;
        public IReadOnlyList<Page> ModalStack => _modal.ToList();
        public INavigation Navigation => MainPage?.Navigation;

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                while (_modal.Count > 0) { var m = _modal[_modal.Count - 1]; _modal.RemoveAt(_modal.Count - 1); m.SendDisappearing(); m.Parent = null; }
                var old = _mainPage;
                old?.SendDisappearing();
                _mainPage = value;
                Adopt(old, value);
                value?.SendAppearing();
                OnPropertyChanged();
            }
        }

        Page TopPage => _modal.Count > 0 ? _modal[_modal.Count - 1] : _mainPage;

        internal Task PushModal(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            var below = TopPage;
            _modal.Add(page);
            page.Parent = this;
            below?.SendDisappearing();
            page.SendAppearing();
            ModalPushed?.Invoke(this, new NavigationEventArgs(page));
            OnPropertyChanged(nameof(ModalStack));
            return Task.CompletedTask;
        }

        internal Task<Page> PopModal()
        {
            if (_modal.Count == 0) return Task.FromResult<Page>(null);
            var top = _modal[_modal.Count - 1];
            _modal.RemoveAt(_modal.Count - 1);
            top.SendDisappearing();
            TopPage?.SendAppearing();
            top.Parent = null;
            ModalPopped?.Invoke(this, new NavigationEventArgs(top));
            OnPropertyChanged(nameof(ModalStack));
            return Task.FromResult(top);
        }

        public event EventHandler<NavigationEventArgs> ModalPushed;
        public event EventHandler<NavigationEventArgs> ModalPopped;
        public override IEnumerable<Element> LogicalChildren => new[] { _mainPage }.Where(p => p != null).Concat(_modal);

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        public void SendStart() => OnStart();
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();
        public void Quit() { }
        public IPlatformElementConfiguration<T, Application> On<T>() where T : IConfigPlatform => new PlatformConfig<T, Application>(this);
    }
}
