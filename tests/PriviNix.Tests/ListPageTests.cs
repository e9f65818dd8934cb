/*
 * Checks the list sections that load server data and narrow it with filters. Filters are driven
 * both by tapping the filter screens and by calling the page models' commands directly. Tests read
 * the model bound to the top page and sort ids wherever list order is not under test.
 */
using System;
using System.Linq;
using CustomCalendar;
using Xamarin.Forms;
using Xunit;

namespace PriviNix.Tests
{
    public class ListPageTests
    {
        static T Model<T>(TestPhone phone) => (T)phone.Phone.TopPage.BindingContext;

        [Fact]
        public void PaymentsListAndBuildingFilter()
        {
            using var phone = new TestPhone();
            phone.LogIn().Open("Payments");
            Assert.Equal(8, Model<PaymentsPageModel>(phone).Payments.Count);
            Assert.Contains("Linda Garcia\n45 Maple Ave, Unit 102\n$950.00\n11/28/2026\nRefunded", phone.Screen);
            // The filter screen is driven by tapping captions in turn: open the filter, pick a
            // building, then apply.
            phone.Phone.Tap("Filter");
            phone.Phone.Tap("Building");
            phone.Phone.Tap("120 Harbor St");
            phone.Phone.Tap("Apply");
            Assert.Equal(new[] { 1, 2, 6 }, Model<PaymentsPageModel>(phone).Payments.Select(p => p.PaymentId).OrderBy(i => i));
            Assert.DoesNotContain("Linda Garcia", phone.Screen);
        }

        [Fact]
        public void PaymentFilterRulesCombineAndClear()
        {
            using var phone = new TestPhone();
            phone.LogIn().Open("Payments");
            var model = Model<PaymentsPageModel>(phone);
            // Applies the filter before each read and sorts the ids, so only which payments pass
            // is compared.
            int[] Shown() { model.ApplyFilter(); return model.Payments.Select(p => p.PaymentId).OrderBy(i => i).ToArray(); }
            var captionColor = new FilterFieldStringToColor();

            // With no status chosen, the caption converter gives the mid grey; once a status is
            // selected it gives the primary colour.
            Assert.Equal(Application.Current.Resources["Grey-Mid-1"], captionColor.Convert(model.SelectedStatusFlagsString, null, null, null));
            // Each status given to SetFilterStatus is added, and the statuses combine as
            // either-or, which leaves six of the eight payments.
            model.SetFilterStatus.Execute("Received");
            model.SetFilterStatus.Execute("Refunded");
            Assert.Equal(new[] { 1, 2, 3, 4, 7, 8 }, Shown());
            Assert.Equal("Received, Refunded", model.SelectedStatusFlagsString);
            Assert.Equal("checkbox_checked.png", model.RefundedPaymentsCheckBoxImage);
            Assert.Equal(Application.Current.Resources["Primary"], captionColor.Convert(model.SelectedStatusFlagsString, null, null, null));

            // The range is given end first. It still filters, and its text shows the earlier date
            // first.
            model.SelectedDateRange = new DateRange(new DateTime(2026, 12, 5), new DateTime(2026, 11, 20));
            Assert.Equal(new[] { 3, 4, 7 }, Shown());
            Assert.Equal("11/20/2026 - 12/05/2026", model.SelectedDateRangeString);

            // The amount command reads its range from the queued prompt answer as low-high.
            // Payments outside 900 to 1000 drop out, leaving 3 and 7.
            phone.Answers.Enqueue("900-1000");
            model.OnExpandAmountFilterTapped.Execute(null);
            Assert.Equal(new[] { 3, 7 }, Shown());
            Assert.Equal("$900.00 - $1,000.00", model.FilterAmountString);

            // Picking a building loads its units, and picking a unit then narrows the list to one
            // payment. A keyword matching none of the remaining payments empties the list.
            model.OnBuildingTapped.Execute(model.Buildings.Single(b => b.BuildingId == 2));
            Assert.Equal(new[] { "101", "102" }, model.Units.Select(u => u.UnitName));
            model.OnUnitTapped.Execute(model.Units[1]);
            Assert.Equal(new[] { 7 }, Shown());
            model.FilterKeywords = "Miles";
            Assert.Empty(Shown());

            model.FilterKeywords = "";
            model.OnBuildingTapped.Execute(model.Buildings.Single(b => b.BuildingId == 1));
            // Switching buildings resets the unit choice to the all-units word.
            model.OnBuildingTapped.Execute(model.Buildings.Single(b => b.BuildingId == 2));
            Assert.Equal(BaseDetailPage.AllWord, model.SelectedUnitString);
            model.OnBuildingTapped.Execute(model.Buildings.Single(b => b.BuildingId == 1));
            // Once the date range and amount are cleared, the list returns to the status-only
            // result, so none of the cleared filters still applies.
            model.SelectedDateRange = null;
            phone.Answers.Enqueue("");
            model.OnExpandAmountFilterTapped.Execute(null);
            Assert.Equal(new[] { 1, 2, 3, 4, 7, 8 }, Shown());
        }

        [Fact]
        public void TransactionsListAndBankAccountFilter()
        {
            using var phone = new TestPhone();
            phone.LogIn().Open("Bank transactions");
            var model = Model<TransactionsPageModel>(phone);
            Assert.Equal(6, model.Transactions.Count);
            phone.Phone.Tap("Filter");
            phone.Phone.Tap("Account");
            phone.Phone.Tap("Security Deposits ****6789");
            phone.Phone.Tap("Apply");
            // Only the chosen account's transactions remain, in this order.
            Assert.Equal(new[] { 50005, 50006 }, model.Transactions.Select(t => t.BankTransactionNumber));
            Assert.Equal("Security Deposits ****6789", model.SelectedAccountString);
        }

        [Fact]
        public void TenantsListStatusFilterAndMatchOnAnyOfTheirUnits()
        {
            using var phone = new TestPhone();
            phone.LogIn().Open("Tenants");
            var model = Model<TenantsPageModel>(phone);
            string[] Shown() { model.ApplyFilter(); return model.TenantList.Select(t => t.TenantLastName).ToArray(); }
            Assert.Equal(6, model.TenantList.Count);
            phone.Phone.Tap("Filter");
            phone.Phone.Tap("Status");
            phone.Phone.Tap("Inactive");
            phone.Phone.Tap("Apply");
            Assert.Equal(new[] { "Brown", "Garcia" }, model.TenantList.Select(t => t.TenantLastName));
            // Adding Active to Inactive shows all six tenants; dropping Inactive then leaves the
            // four active ones.
            model.SetFilterStatus.Execute("Active");
            Assert.Equal(6, Shown().Length);
            model.SetFilterStatus.Execute("Inactive");
            Assert.Equal(new[] { "Carter", "Nguyen", "Miles", "Patel" }, Shown());
            model.SetFilterStatus.Execute("Active");
            // With Active toggled off again, picking Unit A keeps one tenant. That tenant has more
            // than one unit, so any of a tenant's units can match.
            model.OnUnitTapped.Execute(model.Units.Single(u => u.UnitName == "A"));
            Assert.Equal(new[] { "Carter" }, Shown());
        }

        [Fact]
        public void TenantDetailShowsUnitsAndContacts()
        {
            using var phone = new TestPhone();
            phone.LogIn().Open("Tenants");
            phone.Phone.Tap("John Carter");
            var detail = Model<TenantDetailPageModel>(phone);
            // This tenant has units, and they are listed one per line before the contact lines.
            Assert.True(detail.HasUnits);
            Assert.Contains("120 Harbor St, Unit 1A\n8 River Rd, Unit A\nEmail:\njohn.carter@mail.example", phone.Screen);
            // Tapping the email and phone texts opens mail and phone links, which are logged in
            // tap order.
            phone.Phone.Tap("john.carter@mail.example");
            phone.Phone.Tap("207-555-0142");
            Assert.Contains("OPEN: mailto:john.carter@mail.example\nOPEN: tel:207-555-0142", phone.Log);
            phone.Phone.Back();
            phone.Phone.Tap("Michael Brown");
            Assert.False(Model<TenantDetailPageModel>(phone).HasUnits);
            // The arrow image leads back to the tenant list.
            phone.Phone.Tap("arrow_right.png");
            Assert.StartsWith("== Tenants ==", phone.Screen);
        }
    }
}
