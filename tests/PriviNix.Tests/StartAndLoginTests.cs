/*
 * Exercises the start-up path: the version check, the login form and its alerts, password reset,
 * and Touch ID login across a restart.
 */
using System.Linq;
using PriviNix.Phone;
using PriviNix.Server;
using Xamarin.Essentials;
using Xunit;

namespace PriviNix.Tests
{
    public class StartAndLoginTests
    {
        [Fact]
        public void OlderVersionShowsUpdatePageThenLogin()
        {
            // A version older than the installed one makes the update page come first; postponing
            // the update leads to the login page.
            using var phone = new TestPhone(appVersion: "2.0.9");
            Assert.Contains("It's time to update", phone.Screen);
            phone.Phone.Tap("Update");
            Assert.Contains("STORE: opening the app store", phone.Log);
            phone.Phone.Tap("Remind me later");
            Assert.Contains("Forgot your password?", phone.Screen);
        }

        [Fact]
        public void CurrentVersionShowsLoginAndRightPasswordShowsHome()
        {
            using var phone = new TestPhone();
            Assert.Contains("Forgot your password?", phone.Screen);
            var login = (LoginPageModel)phone.Phone.TopPage.BindingContext;
            phone.Phone.Type("Enter your email", "manager@privinix.example");
            // The login button stays grey while only the email is filled in, and turns primary
            // once both fields have text.
            Assert.Equal(Xamarin.Forms.Application.Current.Resources["Grey-Light-1"], login.LoginButtonBgColor);
            phone.Phone.Type("Password", "Manager123");
            Assert.Equal(Xamarin.Forms.Application.Current.Resources["Primary"], login.LoginButtonBgColor);
            phone.Phone.Tap("Log in");
            Assert.StartsWith("== Home ==", phone.Screen);
            // The name from the login answer is stored in Settings.PMCName.
            Assert.Equal("Harborview Property Management", Settings.PMCName);
        }

        [Fact]
        public void RefusedOrEmptyLoginShowsAlertAndStays()
        {
            using var phone = new TestPhone();
            phone.LogIn(password: "wrong");
            Assert.Contains("ALERT Log in: Invalid email or password.", phone.Log);
            // The empty-email attempt is refused in the app itself: only the earlier
            // wrong-password attempt reached the server.
            phone.LogIn(email: "");
            Assert.Contains("Please enter your email address and password.", phone.Log);
            Assert.Single(ServerHost.Requests, r => r == "POST /api/login");
            Assert.Contains("Forgot your password?", phone.Screen);
        }

        [Fact]
        public void ResetPasswordShowsTheServersAnswer()
        {
            using var phone = new TestPhone();
            phone.Phone.Tap("Click to reset");
            phone.Phone.Type("Enter your email", "nobody@privinix.example");
            phone.Phone.Tap("Reset Password");
            // The message shown is the server's answer for an address it does not know.
            Assert.Contains("No account uses that e-mail address.", phone.Log);
            phone.Phone.Type("Enter your email", "staff@privinix.example");
            phone.Phone.Tap("Reset Password");
            Assert.Contains("A password reset link was sent to staff@privinix.example.", phone.Log);
            // After a successful request, the reset button is no longer on screen.
            Assert.DoesNotContain("[Reset Password]", phone.Screen);
        }

        [Fact]
        public void TouchIdLogsInAfterRestart()
        {
            using (var first = new TestPhone())
            {
                first.Phone.Tap("Enable Touch ID");
                first.LogIn();
                // The password must not appear as plain text in any stored preference value.
                Assert.DoesNotContain("Manager123", Preferences.Values.Values);
            }
            // The second phone keeps the first one's preferences, so whatever the Touch ID login
            // saved carries over.
            using var phone = new TestPhone(keepPreferences: true);
            phone.Phone.Tap("Log in with Touch ID");
            Assert.StartsWith("== Home ==", phone.Screen);
        }
    }
}
