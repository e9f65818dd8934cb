/*
 * Picks the first screen and swaps the app's root page. The constructor installs a blank
 * placeholder page. OnStart then asks the data service for the latest published version and shows
 * the update page when the installed version is lower, or the login page otherwise. ShowLoginPage
 * and ShowMainPage replace Current.MainPage. ShowMainPage also stores its new master-detail
 * container in MasterDetailNav, which the menu commands navigate through.
 */
using System;
using FreshMvvm;
using MGDataAccessLibrary.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriviNix
{
    public partial class App : Application
    {
        /// <summary>
        /// Set only by ShowMainPage, so it is null until the main page has been shown once.
        /// </summary>
        public static FreshMasterDetailNavigationContainer MasterDetailNav;

        public static string CompanyURL;

        public App()
        {
            InitializeComponent();
            MainPage = new ContentPage();
        }

        protected override async void OnStart()
        {
            var latest = await DataAccessService.GetLatestVersion();
            // Version compares component by component as numbers, so installed 1.2 against latest
            // 1.10 counts as older (2 < 10). If the call fails, the login page is shown.
            if (latest.Success && new Version(VersionTracking.CurrentVersion) < new Version(latest.Data.Version))
                MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<UpdatePageModel>());
            else
                ShowLoginPage();
        }

        public static void ShowLoginPage()
        {
            Current.MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<LoginPageModel>());
        }

        public static void ShowMainPage()
        {
            // A new container is built on every call, so the previous menu and detail stack are
            // replaced rather than reused.
            MasterDetailNav = new FreshMasterDetailNavigationContainer();
            MasterDetailNav.Master = FreshPageModelResolver.ResolvePageModel<MasterMenuPageModel>();
            MasterDetailNav.AddPage<WelcomePageModel>("Home");
            Current.MainPage = MasterDetailNav;
        }
    }
}
