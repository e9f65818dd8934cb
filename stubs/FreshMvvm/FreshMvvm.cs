// Stand-in for FreshMvvm: page models, page-model resolver, core navigation methods and navigation containers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public abstract class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public Page CurrentPage { get; set; }
        internal FreshBasePageModel PreviousPageModel;
        public PageModelCoreMethods CoreMethods { get; set; }
        public virtual void Init(object initData) { }
        public virtual void ReverseInit(object returnedData) { }
        protected virtual void ViewIsAppearing(object sender, EventArgs e) { }
        protected virtual void ViewIsDisappearing(object sender, EventArgs e) { }
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        internal void WireEvents(Page page)
        {
            page.Appearing += ViewIsAppearing;
            page.Disappearing += ViewIsDisappearing;
        }
    }

    public static class FreshPageModelResolver
    {
        /// <summary>
        /// Page models are made with Activator here, so each needs a public parameterless
        /// constructor; FreshMvvm resolves them through its IoC container instead.
        /// </summary>
        public static Page ResolvePageModel<T>(object initData = null) where T : FreshBasePageModel => ResolvePageModel(initData, Activator.CreateInstance<T>());

        internal static Page ResolvePageModel(object data, FreshBasePageModel pageModel)
        {
            var type = pageModel.GetType();
            var name = type.Name.Substring(0, type.Name.Length - "Model".Length);
            var page = (Page)Activator.CreateInstance(type.Assembly.GetTypes().Where(t => t.Name == name && typeof(Page).IsAssignableFrom(t) && !t.IsAbstract)
                .OrderBy(t => t.Namespace == type.Namespace ? 0 : 1).First());
            page.BindingContext = pageModel;
            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(page, pageModel);
            pageModel.WireEvents(page);
            pageModel.Init(data);
            return page;
        }
    }

    public class PageModelCoreMethods
    {
        readonly Page _page;
        readonly FreshBasePageModel _pageModel;
        public PageModelCoreMethods(Page currentPage, FreshBasePageModel pageModel) { _page = currentPage; _pageModel = pageModel; }
        public Task DisplayAlert(string title, string message, string cancel) => _page.DisplayAlert(title, message, cancel);

        public Task PushPageModel<T>(object data = null) where T : FreshBasePageModel
        {
            var model = Activator.CreateInstance<T>();
            model.PreviousPageModel = _pageModel;
            return Navigation().PushAsync(FreshPageModelResolver.ResolvePageModel(data, model));
        }

        public Task PopPageModel() => Pop(false, null);
        public Task PopPageModel(object data) => Pop(true, data);

        async Task Pop(bool withData, object data)
        {
            await Navigation().PopAsync();
            if (withData) _pageModel.PreviousPageModel?.ReverseInit(data);
        }

        INavigation Navigation()
        {
            Element child = null;
            for (Element e = _page; e != null && !(e is NavigationPage); child = e, e = e.Parent)
                if (e is MasterDetailPage md && child == md.Master && md.Detail is NavigationPage detailNav) return detailNav.Navigation;
            return _page.Navigation;
        }
    }

    public class FreshNavigationContainer : NavigationPage
    {
        public FreshNavigationContainer(Page page) : base(page) { }
    }

    public class FreshMasterDetailNavigationContainer : MasterDetailPage
    {
        readonly List<FreshBasePageModel> _pageModels = new List<FreshBasePageModel>();
        readonly List<Page> _pages = new List<Page>();

        public void AddPage<T>(string title, object data = null) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.ResolvePageModel<T>(data);
            var container = new FreshNavigationContainer(page) { Title = title };
            _pages.Add(container);
            _pageModels.Add((FreshBasePageModel)page.BindingContext);
            if (_pages.Count == 1) Detail = container;
        }

        public Task<FreshBasePageModel> SwitchSelectedRootPageModel<T>() where T : FreshBasePageModel
        {
            int i = _pageModels.FindIndex(m => m is T);
            if (i < 0)
            {
                AddPage<T>(typeof(T).Name);
                i = _pageModels.Count - 1;
            }
            Detail = _pages[i];
            IsPresented = false;
            return Task.FromResult(_pageModels[i]);
        }
    }
}
