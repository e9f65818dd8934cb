// Stand-in for FreshMvvm: page models, page-model resolver, core navigation methods and navigation containers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler PageWasPopped;
        public Page CurrentPage { get; set; }
        public FreshBasePageModel PreviousPageModel { get; set; }
        public IPageModelCoreMethods CoreMethods { get; set; }
        public bool IsModalFirstChild { get; internal set; }
        public string CurrentNavigationServiceName { get; internal set; } = Constants.DefaultNavigationServiceName;

        public virtual void Init(object initData) { }
        public virtual void ReverseInit(object returnedData) { }
        protected virtual void ViewIsAppearing(object sender, EventArgs e) { }
        protected virtual void ViewIsDisappearing(object sender, EventArgs e) { }
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        internal void WireEvents(Page page)
        {
            page.Appearing += (s, e) => ViewIsAppearing(s, e);
            page.Disappearing += (s, e) => ViewIsDisappearing(s, e);
        }

        internal void RaisePageWasPopped() => PageWasPopped?.Invoke(this, EventArgs.Empty);
    }

    public static class Constants
    {
        public const string DefaultNavigationServiceName = "DefaultNavigationServiceName";
    }

    public interface IFreshPageModelMapper
    {
        string GetPageTypeName(Type pageModelType);
    }

    public class FreshPageModelMapper : IFreshPageModelMapper
    {
        public string GetPageTypeName(Type pageModelType)
        {
            var name = pageModelType.Name;
            return name.EndsWith("PageModel") ? name.Substring(0, name.Length - "Model".Length)
                : name.EndsWith("ViewModel") ? name.Substring(0, name.Length - "ViewModel".Length) + "Page" : name + "Page";
        }
    }

    public static class FreshPageModelResolver
    {
        public static IFreshPageModelMapper PageModelMapper { get; set; } = new FreshPageModelMapper();

        public static Page ResolvePageModel<T>() where T : FreshBasePageModel => ResolvePageModel<T>(null);
        public static Page ResolvePageModel<T>(object initData) where T : FreshBasePageModel => ResolvePageModel(typeof(T), initData);
        public static Page ResolvePageModel(Type type, object data) => ResolvePageModel(data, CreatePageModel(type));

        public static Page ResolvePageModel(object data, FreshBasePageModel pageModel)
        {
            var page = (Page)Activator.CreateInstance(FindPageType(pageModel.GetType()));
            page.BindingContext = pageModel;
            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(page, pageModel);
            pageModel.WireEvents(page);
            pageModel.Init(data);
            return page;
        }

        internal static FreshBasePageModel CreatePageModel(Type type) =>
            (FreshBasePageModel)(Activator.CreateInstance(type) ?? throw new InvalidOperationException($"Cannot create {type}"));

        static Type FindPageType(Type pageModelType)
        {
            var name = PageModelMapper.GetPageTypeName(pageModelType);
            bool IsPage(Type t) => t.Name == name && typeof(Page).IsAssignableFrom(t) && !t.IsAbstract;
            var candidates = pageModelType.Assembly.GetTypes().Where(IsPage).ToList();
            if (candidates.Count == 0)
                candidates = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } }).Where(IsPage).ToList();
            return candidates.OrderBy(t => t.Namespace == pageModelType.Namespace ? 0 : 1).FirstOrDefault()
                ?? throw new InvalidOperationException($"Page {name} not found for {pageModelType.FullName}");
        }
    }

    public interface IPageModelCoreMethods
    {
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
        Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);
        Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel;
        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PushPageModel(Type pageModelType, bool animate = true);
        Task PushPageModel(Type pageModelType, object data, bool modal = false, bool animate = true);
        Task PopPageModel(bool modal = false, bool animate = true);
        Task PopPageModel(object data, bool modal = false, bool animate = true);
        Task PopToRoot(bool animate);
        void RemoveFromNavigation<TPageModel>(bool removeAll = false) where TPageModel : FreshBasePageModel;
        Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel;
    }

    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        readonly Page _page;
        readonly FreshBasePageModel _pageModel;
        public PageModelCoreMethods(Page currentPage, FreshBasePageModel pageModel) { _page = currentPage; _pageModel = pageModel; }

        public Task DisplayAlert(string title, string message, string cancel) => _page.DisplayAlert(title, message, cancel);
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) => _page.DisplayAlert(title, message, accept, cancel);
        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) => _page.DisplayActionSheet(title, cancel, destruction, buttons);

        public Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel => PushPageModel(typeof(T), null, false, animate);
        public Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel => PushPageModel(typeof(T), data, modal, animate);
        public Task PushPageModel(Type pageModelType, bool animate = true) => PushPageModel(pageModelType, null, false, animate);

        public async Task PushPageModel(Type pageModelType, object data, bool modal = false, bool animate = true)
        {
            var model = FreshPageModelResolver.CreatePageModel(pageModelType);
            model.PreviousPageModel = _pageModel;
            model.IsModalFirstChild = modal;
            var page = FreshPageModelResolver.ResolvePageModel(data, model);
            if (modal) await Application.Current.MainPage.Navigation.PushModalAsync(new FreshNavigationContainer(page, Guid.NewGuid().ToString()), animate);
            else await Navigation().PushAsync(page, animate);
        }

        public Task PopPageModel(bool modal = false, bool animate = true) => Pop(modal, false, null);
        public Task PopPageModel(object data, bool modal = false, bool animate = true) => Pop(modal, true, data);

        async Task Pop(bool modal, bool withData, object data)
        {
            var root = ModalRoot();
            if (root != null && (modal || _pageModel.IsModalFirstChild || root.Navigation.NavigationStack.Count <= 1))
                await Application.Current.MainPage.Navigation.PopModalAsync();
            else await Navigation().PopAsync();
            _pageModel.RaisePageWasPopped();
            if (withData) _pageModel.PreviousPageModel?.ReverseInit(data);
        }

        public Task PopToRoot(bool animate) => Navigation().PopToRootAsync(animate);

        public void RemoveFromNavigation<TPageModel>(bool removeAll = false) where TPageModel : FreshBasePageModel
        {
            var nav = Navigation();
            foreach (var page in nav.NavigationStack.Reverse().Where(p => p.BindingContext is TPageModel).ToList())
            {
                nav.RemovePage(page);
                if (!removeAll) break;
            }
        }

        public async Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel
        {
            for (Element e = _page; e != null; e = e.Parent)
                if (e is FreshMasterDetailNavigationContainer md) return await md.SwitchSelectedRootPageModel<T>();
            if (Application.Current?.MainPage is FreshMasterDetailNavigationContainer main) return await main.SwitchSelectedRootPageModel<T>();
            throw new InvalidOperationException("No FreshMasterDetailNavigationContainer to switch in");
        }

        Page ModalRoot()
        {
            Element e = _page;
            while (e?.Parent != null && !(e.Parent is Application)) e = e.Parent;
            var app = Application.Current;
            return e is Page p && app != null && app.ModalStack.Contains(p) ? p : null;
        }

        INavigation Navigation()
        {
            Element child = null;
            for (Element e = _page; e != null; child = e, e = e.Parent)
            {
                if (e is NavigationPage np) return np.Navigation;
                if (e is MasterDetailPage md && child == md.Master && md.Detail is NavigationPage detailNav) return detailNav.Navigation;
            }
            return _page.Navigation;
        }
    }

    public interface IFreshNavigationService
    {
        string NavigationServiceName { get; }
        Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true);
        Task PopPage(bool modal = false, bool animate = true);
        Task PopToRoot(bool animate = true);
    }

    public class FreshNavigationContainer : NavigationPage, IFreshNavigationService
    {
        public FreshNavigationContainer(Page page) : this(page, Constants.DefaultNavigationServiceName) { }
        public FreshNavigationContainer(Page page, string navigationPageName) : base(page)
        {
            NavigationServiceName = navigationPageName;
            if (page.BindingContext is FreshBasePageModel model) model.CurrentNavigationServiceName = navigationPageName;
        }
        public string NavigationServiceName { get; }

        public Task PushPage(Page page, FreshBasePageModel model, bool modal = false, bool animate = true) =>
            modal ? Navigation.PushModalAsync(new FreshNavigationContainer(page, Guid.NewGuid().ToString()), animate) : PushAsync(page, animate);
        public async Task PopPage(bool modal = false, bool animate = true) { if (modal) await Navigation.PopModalAsync(animate); else await PopAsync(animate); }
        public Task PopToRoot(bool animate = true) => PopToRootAsync(animate);
    }

    public class FreshMasterDetailNavigationContainer : MasterDetailPage, IFreshNavigationService
    {
        readonly List<FreshBasePageModel> _pageModels = new List<FreshBasePageModel>();
        public FreshMasterDetailNavigationContainer() : this(Constants.DefaultNavigationServiceName) { }
        public FreshMasterDetailNavigationContainer(string navigationServiceName) { NavigationServiceName = navigationServiceName; }

        public string NavigationServiceName { get; }
        public Dictionary<string, Page> Pages { get; } = new Dictionary<string, Page>();
        public List<FreshBasePageModel> PageModels => _pageModels;
        protected System.Collections.ObjectModel.ObservableCollection<string> PageNames { get; } = new System.Collections.ObjectModel.ObservableCollection<string>();
        protected ListView ListView { get; private set; }

        public void Init(string menuTitle, string menuIcon = null)
        {
            if (Master != null) return;
            ListView = new ListView { ItemsSource = PageNames };
            ListView.ItemTapped += (s, e) => { if (e.Item is string title && Pages.TryGetValue(title, out var p)) { Detail = p; IsPresented = false; } };
            Master = new ContentPage { Title = menuTitle ?? "Menu", IconImageSource = menuIcon, Content = ListView };
        }

        public virtual void AddPage<T>(string title, object data = null) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            var container = CreateContainerPage(page);
            container.Title = title;
            Pages[title] = container;
            PageNames.Add(title);
            _pageModels.Add((FreshBasePageModel)page.BindingContext);
            if (Pages.Count == 1) Detail = container;
        }

        protected virtual Page CreateContainerPage(Page page) => new FreshNavigationContainer(page, NavigationServiceName);

        public Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel
        {
            int i = _pageModels.FindIndex(m => m is T);
            if (i < 0)
            {
                AddPage<T>(typeof(T).Name);
                i = _pageModels.Count - 1;
            }
            Detail = Pages[PageNames[i]];
            IsPresented = false;
            return Task.FromResult(_pageModels[i]);
        }

        Task IFreshNavigationService.PushPage(Page page, FreshBasePageModel model, bool modal, bool animate) =>
            modal ? Navigation.PushModalAsync(new FreshNavigationContainer(page, Guid.NewGuid().ToString()), animate) : Detail.Navigation.PushAsync(page, animate);
        Task IFreshNavigationService.PopPage(bool modal, bool animate) => modal ? Navigation.PopModalAsync(animate) : Detail.Navigation.PopAsync(animate);
        public Task PopToRoot(bool animate = true) => Detail.Navigation.PopToRootAsync(animate);
    }
}
