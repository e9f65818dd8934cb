/*
 * Page models for the app update screen and the login screen. Login validates the input, calls the
 * login service, and on success saves the token, user details, permissions and biometric choice in
 * Settings before showing the main page. Biometric login runs the same method with the saved email
 * and secure-storage password once the device check passes. The reset-password view is opened and
 * closed by commands and stays open while a reset request fails.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using MGDataAccessLibrary.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriviNix
{
    public class UpdatePageModel : FreshBasePageModel
    {
        public ICommand OnUpdateButtonTapped => new Command(() => DependencyService.Get<IAppStoreOpener>().OpenAppStore());

        /// <summary>
        /// Leads back to the login page.
        /// </summary>
        public ICommand OnBackButtonTapped => new Command(App.ShowLoginPage);
    }

    public class LoginPageModel : FreshBasePageModel
    {
        /// <summary>
        /// Opened as a mailto link by the contact command.
        /// </summary>
        public const string SupportEmail = "support@helpdesk.example";

        /// <summary>
        /// Found once, when the page model is created; no platform helper gives None, which hides
        /// the biometric options.
        /// </summary>
        readonly LocalAuthType authType = DependencyService.Get<ILocalAuthHelper>()?.GetLocalAuthType() ?? LocalAuthType.None;

        public string UserEmail { get; set; }
        public string UserPassword { get; set; }
        public bool IsLoggingIn { get; set; }
        public bool ResetPasswordViewIsVisible { get; set; }
        /// <summary>
        /// Starts from the saved choice; the check box only changes this copy, which is saved after
        /// a successful login.
        /// </summary>
        public bool BioAuthEnabled { get; set; } = Settings.BioAuthEnabled;

        /// <summary>
        /// Grey while either field is empty, the primary colour otherwise.
        /// </summary>
        public Color LoginButtonBgColor => ResourceColor.Get(string.IsNullOrEmpty(UserEmail) || string.IsNullOrEmpty(UserPassword) ? "Grey-Light-1" : "Primary");
        public bool IsBiometricsLabelVisible => authType != LocalAuthType.None;
        public string AuthString => "Enable " + AuthName;
        public string AuthCheckBoxIcon => BoolToCheckBoxIconSource.Icon(BioAuthEnabled);
        /// <summary>
        /// Needs device support, the saved setting on and a saved email.
        /// </summary>
        public bool IsBioLoginVisible => IsBiometricsLabelVisible && Settings.BioAuthEnabled && Settings.BioEmail != "";
        public string BioLoginButtonText => "Log in with " + AuthName;

        string AuthName => authType == LocalAuthType.TouchId ? "Touch ID" : authType == LocalAuthType.FaceId ? "Face ID" : authType == LocalAuthType.Passcode ? "passcode" : "biometrics";

        public ICommand OnLoginButtonTapped => new Command(async () => await Login(UserEmail, UserPassword));

        public ICommand OnEnableBioAuthTapped => new Command(() => BioAuthEnabled = !BioAuthEnabled);

        /// <summary>
        /// On success logs in with the saved email and the password from secure storage; on failure
        /// shows an alert naming the auth method.
        /// </summary>
        public ICommand OnBioLoginButtonTapped => new Command(() => DependencyService.Get<ILocalAuthHelper>().Authenticate(Settings.BioEmail,
            async () => await Login(Settings.BioEmail, await Settings.GetBioPassword()),
            async () => await CoreMethods.DisplayAlert("Log in", AuthName + " failed.", "OK")));

        public ICommand OnContactUsButtonTapped => new Command(async () => await Launcher.OpenAsync("mailto:" + SupportEmail));

        public ICommand OnResetPasswordTapped => new Command(() => ResetPasswordViewIsVisible = true);

        public ICommand OnCancelResetPasswordTapped => new Command(() => ResetPasswordViewIsVisible = false);

        public ICommand OnSubmitResetPasswordTapped => new Command(async () =>
        {
            var result = await DataAccessService.ResetPassword(UserEmail);
            // Prefers the server's message and falls back to the service result message.
            await CoreMethods.DisplayAlert("Reset Password", result.Data?.Message ?? result.Message, "OK");
            // Stays open after a failure so the user can try again.
            ResetPasswordViewIsVisible = !result.Success;
        });

        async Task Login(string email, string password)
        {
            // A blank email or empty password stops here with no service call, which also covers
            // biometric login with nothing saved.
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
            {
                await CoreMethods.DisplayAlert("Log in", "Please enter your email address and password.", "OK");
                return;
            }
            // Set around the call so the page can show progress; it is cleared before the result
            // is checked.
            IsLoggingIn = true;
            var result = await DataAccessService.Login(email, password);
            IsLoggingIn = false;
            if (!result.Success)
            {
                await CoreMethods.DisplayAlert("Log in", result.Message, "OK");
                return;
            }
            Settings.AccessToken = result.Data.AccessToken;
            Settings.UserFirstName = result.Data.User.UserFirstName;
            Settings.UserLastName = result.Data.User.UserLastName;
            Settings.UserInfo = result.Data.User.UserEmailAddress;
            Settings.Permissions = (UserPermissions)result.Data.User.Permissions;
            Settings.PMCName = result.Data.PMCName;
            Settings.BioAuthEnabled = BioAuthEnabled;
            // With biometrics off, the saved email and password are cleared, which hides the
            // biometric login button.
            Settings.BioEmail = BioAuthEnabled ? email : "";
            await Settings.SetBioPassword(BioAuthEnabled ? password : "");
            App.ShowMainPage();
        }
    }
}
