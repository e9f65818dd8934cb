/*
 * Checks the side menu and the simpler sections against the server's data and the logged-in user's
 * permissions. One test runs the app twice, the second time with extra records inserted into its
 * data file. This shows the home figures are computed from that data.
 */
using System;
using System.Linq;
using Xunit;

namespace PriviNix.Tests
{
    public class MenuTests
    {
        [Fact]
        public void MenuShowsSectionsByPermission()
        {
            using var phone = new TestPhone();
            phone.LogIn().Phone.Menu();
            Assert.Contains("[Payments]", phone.Screen);
            Assert.Contains("[Bank transactions]", phone.Screen);
            Assert.Contains("[Maintenance]", phone.Screen);
            phone.Phone.Tap("Logout");
            // After logout, a staff account sees a narrower menu: the money sections are gone, but
            // Tenants remains.
            phone.LogIn("staff@privinix.example", "Staff123").Phone.Menu();
            Assert.DoesNotContain("[Payments]", phone.Screen);
            Assert.DoesNotContain("[Bank transactions]", phone.Screen);
            Assert.Contains("[Tenants]", phone.Screen);
        }

        [Fact]
        public void HomeFiguresFollowTheServersData()
        {
            var before = HomeFigures(json => json);
            // Inserts, at the head of each array, a received payment of 1000 dated today and an
            // open ticket with no replies. The replacement needs the file's exact "name": [
            // spacing, or nothing is inserted.
            var after = HomeFigures(json => json
                .Replace("\"Payments\": [", "\"Payments\": [{ \"PaymentId\": 99, \"TenantID\": 1, \"UnitId\": 101, \"Amount\": 1000, \"Date\": \"" + DateTime.Today.ToString("yyyy-MM-dd") + "\", \"Status\": \"Received\" },")
                .Replace("\"Tickets\": [", "\"Tickets\": [{ \"TicketId\": 99, \"TicketNumber\": 1099, \"TicketSubject\": \"New\", \"BuildingId\": 1, \"Status\": \"Open\", \"Priority\": \"Low\", \"NumberOfReplies\": 0 },"));
            // The new payment counts in both the week and month totals, and the new ticket counts
            // in both ticket figures.
            Assert.Equal(new[] { before[0] + 1000, before[1] + 1000, before[2] + 1, before[3] + 1 }, after);
        }

        static decimal[] HomeFigures(Func<string, string> editData)
        {
            using var phone = new TestPhone(editData: editData);
            var lines = phone.LogIn().Screen.Split('\n');
            // Each figure is the screen line after its caption, with the dollar sign removed,
            // parsed in invariant culture.
            return new[] { "Payments this week", "Payments this month", "Open tickets", "Tickets with no reply" }
                .Select(caption => decimal.Parse(lines[Array.IndexOf(lines, caption) + 1].TrimStart('$'), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        }

        [Fact]
        public void PlainSectionsShowServerAndUserData()
        {
            using var phone = new TestPhone();
            phone.LogIn().Open("Buildings");
            Assert.Contains("120 Harbor St", phone.Screen);
            phone.Open("Notifications");
            Assert.StartsWith("== Notifications ==", phone.Screen);
            phone.Open("Settings");
            Assert.Contains("Maria Lopez\nE-mail\nmanager@privinix.example\nCompany\nHarborview Property Management", phone.Screen);
        }

        [Fact]
        public void ContactLinksOpenAndLogoutForgetsTheToken()
        {
            using var phone = new TestPhone();
            phone.LogIn().Open("Feedback");
            phone.Phone.Tap("support@helpdesk.example");
            phone.Phone.Tap("555-010-0100");
            // The three links must be logged one after another in this order, with the
            // subject-bearing mail link first.
            Assert.Contains("OPEN: mailto:support@helpdesk.example?subject=Feedback\nOPEN: mailto:support@helpdesk.example\nOPEN: tel:555-010-0100", phone.Log);
            phone.Phone.Tap("Logout");
            Assert.Contains("Forgot your password?", phone.Screen);
            // Logging out from the menu also empties the stored token.
            Assert.Equal("", Settings.AccessToken);
        }
    }
}
