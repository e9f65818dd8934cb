/*
 * Drives the side menu and four simple pages. Visibility flags come from stored permissions and
 * the access token. Each navigation command switches the root of App.MasterDetailNav and closes
 * the drawer, so ShowMainPage must have run first. Logout clears the stored user and returns to
 * the login page. The remaining page models load dashboard totals, buildings or notifications, or
 * show stored user details.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriviNix
{
    public class MasterMenuPageModel : FreshBasePageModel
    {
        public bool HamburgerIsVisible => true;
        /// <summary>
        /// Each item appears only while its permission bit is set.
        /// </summary>
        public bool PaymentsIsVisible => Settings.Permissions.HasFlag(UserPermissions.CanAccessPayments);
        public bool MaintenanceIsVisible => Settings.Permissions.HasFlag(UserPermissions.CanAccessTickets);
        public bool TenantIsVisible => Settings.Permissions.HasFlag(UserPermissions.CanAccessTenants);
        /// <summary>
        /// Compares only against the empty string, so any other value, including null, shows the
        /// item.
        /// </summary>
        public bool NotificationsIsVisible => Settings.AccessToken != "";

        public ICommand OnMasterMenuTapped => new Command(() => App.MasterDetailNav.IsPresented = false);
        public ICommand OnHomeTapped => Show<WelcomePageModel>();
        public ICommand PaymentsTapped => Show<PaymentsPageModel>();
        public ICommand OnTransactionsTapped => Show<TransactionsPageModel>();
        public ICommand OnTenantsTapped => Show<TenantsPageModel>();
        public ICommand OnMaintenanceTapped => Show<TicketsPageModel>();
        public ICommand OnCalendarPageTapped => Show<BookingCalendarPageModel>();
        /// <summary>
        /// This page is built directly rather than through a page model, wrapped in a
        /// NavigationPage, and given Logout as its callback.
        /// </summary>
        public ICommand OnWVTapped => new Command(() =>
        {
            App.MasterDetailNav.Detail = new NavigationPage(new WebViewPage { LogoutCallback = Logout });
            App.MasterDetailNav.IsPresented = false;
        });
        public ICommand OnBuildingsTapped => Show<BuildingsPageModel>();
        public ICommand OnNotificationsTapped => Show<NotificationsPageModel>();
        public ICommand OnSettingsTapped => Show<SettingsPageModel>();
        /// <summary>
        /// Opens the default mail app through a mailto link with the subject "Feedback".
        /// </summary>
        public ICommand OnFeedbackTapped => new Command(async () => await Launcher.OpenAsync("mailto:" + LoginPageModel.SupportEmail + "?subject=Feedback"));
        public ICommand OnLogoutTapped => new Command(Logout);

        /// <summary>
        /// Static so the web view page can call it too; the user is cleared before the login page
        /// is shown.
        /// </summary>
        public static void Logout()
        {
            Settings.ClearUser();
            App.ShowLoginPage();
        }

        /// <summary>
        /// Each access builds a new command that awaits the root switch to page model T and then
        /// closes the drawer.
        /// </summary>
        static ICommand Show<T>() where T : FreshBasePageModel => new Command(async () =>
        {
            await App.MasterDetailNav.SwitchSelectedRootPageModel<T>();
            App.MasterDetailNav.IsPresented = false;
        });
    }

    public class WelcomePageModel : FreshBasePageModel
    {
        public double TotalPaymentsThisWeek { get; set; }
        public double TotalPaymentsThisMonth { get; set; }
        public int NumberOfOpenTickets { get; set; }
        public int NumberOfTicketsWithNoReplay { get; set; }

        /// <summary>
        /// Reloads every time the page appears; a failed call leaves the previous values, which
        /// start at zero.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, System.EventArgs e)
        {
            var result = await DataAccessService.GetDashboard();
            if (!result.Success)
                return;
            TotalPaymentsThisWeek = result.Data.TotalPaymentsThisWeek;
            TotalPaymentsThisMonth = result.Data.TotalPaymentsThisMonth;
            NumberOfOpenTickets = result.Data.NumberOfOpenTickets;
            NumberOfTicketsWithNoReplay = result.Data.NumberOfTicketsWithNoReplay;
        }
    }

    public class BuildingsPageModel : FreshBasePageModel
    {
        public List<BuildingModel> Buildings { get; set; }

        /// <summary>
        /// Loads once, when the page model is initialized.
        /// </summary>
        public override async void Init(object initData) => Buildings = await DataAccessService.GetBuildings().Load();
    }

    public class NotificationsPageModel : FreshBasePageModel
    {
        public List<NotificationModel> Notifications { get; set; }

        public override async void Init(object initData) => Notifications = await DataAccessService.GetNotifications().Load();
    }

    public class SettingsPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Joins first and last name with one space.
        /// </summary>
        public string UserFullName => Settings.UserFirstName + " " + Settings.UserLastName;
        public string UserEmailAddress => Settings.UserInfo;
        public string PMCName => Settings.PMCName;
    }
}
