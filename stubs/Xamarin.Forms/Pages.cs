// Stand-in for Xamarin.Forms: pages, navigation stacks, master-detail and application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class Page : VisualElement
    {
        public string Title { get; set; }
        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        internal bool HasAppeared { get; private set; }
        internal virtual IEnumerable<Page> ShownChildren => LogicalChildren.OfType<Page>();

        internal void SendAppearing()
        {
            if (HasAppeared) return;
            HasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            foreach (var child in ShownChildren.ToList()) child.SendAppearing();
        }

        internal void SendDisappearing()
        {
            if (!HasAppeared) return;
            foreach (var child in ShownChildren.ToList()) child.SendDisappearing();
            HasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        protected virtual bool OnBackButtonPressed() => false;

        public bool SendBackButtonPressed() => OnBackButtonPressed();
        /// <summary>
        /// Without a Host.Alert handler, both overloads finish at once with false and show nothing,
        /// whereas Xamarin.Forms opens a platform dialog and waits for the user.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel) => Host.Alert?.Invoke(this, title, message, cancel, null) ?? Task.FromResult(false);
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => Host.Alert?.Invoke(this, title, message, accept, cancel) ?? Task.FromResult(false);
        /// <summary>
        /// Placeholder, maxLength and keyboard are ignored here, and with no Host.Prompt handler
        /// the result is null at once.
        /// </summary>
        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, object keyboard = null, string initialValue = "")
            => Host.Prompt?.Invoke(this, title, message, accept, cancel, initialValue) ?? Task.FromResult<string>(null);
        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformConfig<T, Page>(this);
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BP.Content<ContentPage>();
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => BP.One(Content);
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BP.Make<NavigationPage, bool>("HasNavigationBar", true);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        readonly List<Page> _stack = new List<Page>();
        public NavigationPage(Page root) { PushAsync(root); }
        internal IReadOnlyList<Page> Stack => _stack;
        public Page CurrentPage => _stack.LastOrDefault();
        public override IEnumerable<Element> LogicalChildren => BP.One(CurrentPage);
        internal override IEnumerable<Element> ChildElements => _stack;

        public Task PushAsync(Page page)
        {
            var old = CurrentPage;
            _stack.Add(page);
            page.Parent = this;
            if (HasAppeared) { old?.SendDisappearing(); page.SendAppearing(); }
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (_stack.Count <= 1) return Task.FromResult<Page>(null);
            var top = CurrentPage;
            _stack.RemoveAt(_stack.Count - 1);
            if (HasAppeared) { top.SendDisappearing(); CurrentPage.SendAppearing(); }
            top.Parent = null;
            return Task.FromResult(top);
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
        public bool IsPresented { get; set; }
        public bool IsGestureEnabled { get; set; } = true;
        Page _master, _detail;
        /// <summary>
        /// Unlike Xamarin.Forms, which throws when a Master page has no Title, this setter accepts
        /// a page without one.
        /// </summary>
        public Page Master { get => _master; set => Swap(ref _master, value); }
        public Page Detail { get => _detail; set => Swap(ref _detail, value); }

        void Swap(ref Page field, Page value)
        {
            var old = field;
            if (old == value) return;
            if (HasAppeared) old?.SendDisappearing();
            field = value;
            Adopt(old, value);
            if (HasAppeared) value?.SendAppearing();
        }

        public override IEnumerable<Element> LogicalChildren => new Element[] { _master, _detail }.Where(p => p != null);

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented) { IsPresented = false; return true; }
            return Detail?.SendBackButtonPressed() == true || base.OnBackButtonPressed();
        }
    }

    public class Application : Element
    {
        public static Application Current { get; set; }
        public Application() { Current = this; }
        Page _mainPage;
        ResourceDictionary _resources;
        public ResourceDictionary Resources { get => _resources ?? (_resources = new ResourceDictionary()); set { _resources = value; if (ResourceDictionary.ImplicitStyles > 0) RefreshStylesDeep(); } }
        public override IEnumerable<Element> LogicalChildren => BP.One(_mainPage);

        public Page MainPage
        {
            get => _mainPage;
            // A null page is accepted here, and Appearing fires as soon as the page is set,
            // whereas Xamarin.Forms throws ArgumentNullException for null and raises Appearing
            // when the platform shows the page.
            set
            {
                if (_mainPage == value) return;
                var old = _mainPage;
                old?.SendDisappearing();
                _mainPage = value;
                Adopt(old, value);
                value?.SendAppearing();
            }
        }

        protected virtual void OnStart() { }
        public void SendStart() => OnStart();
    }
}
