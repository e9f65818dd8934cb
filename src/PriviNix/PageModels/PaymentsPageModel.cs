/*
 * Backs the payments list. Init puts a filter view bound to this model into FilterView, awaits
 * LoadFilterData and loads every payment once into allPayments, then ApplyFilter builds Payments
 * from that cached list. ToggleStatus flips one of four status flags and rebuilds the summary
 * text. SelectedStatuses turns the flags into enum values, which both that summary and ApplyFilter
 * read. PaymentsPage shows each payment as a plain row with no tap command.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Services;
using PriviNix.Models;
using PriviNix.Views;

namespace PriviNix
{
    public class PaymentsPageModel : BaseDetailPage
    {
        /// <summary>
        /// Holds every payment from the server. ApplyFilter only narrows this list, so changing the
        /// filter never reloads data.
        /// </summary>
        List<PaymentModel> allPayments = new List<PaymentModel>();

        public ObservableCollection<PaymentModel> Payments { get; set; }
        public bool ReceivedSelected { get; set; }
        public bool SentSelected { get; set; }
        public bool ReversedSelected { get; set; }
        public bool RefundedSelected { get; set; }
        public string ReceivedPaymentsCheckBoxImage => BoolToCheckBoxIconSource.Icon(ReceivedSelected);
        public string SentPaymentsCheckBoxImage => BoolToCheckBoxIconSource.Icon(SentSelected);
        public string ReversedPaymentsCheckBoxImage => BoolToCheckBoxIconSource.Icon(ReversedSelected);
        public string RefundedPaymentsCheckBoxImage => BoolToCheckBoxIconSource.Icon(RefundedSelected);

        /// <summary>
        /// Payments must be loaded before ApplyFilter runs, or the first filter works on an empty
        /// list.
        /// </summary>
        public override async void Init(object initData)
        {
            FilterView = new PaymentFilterView { BindingContext = this };
            await LoadFilterData();
            allPayments = await DataAccessService.GetPayments().Load();
            ApplyFilter();
        }

        /// <summary>
        /// A status string that is none of the four leaves every flag unchanged, but the summary
        /// text is still rebuilt.
        /// </summary>
        protected override void ToggleStatus(string status)
        {
            switch (status)
            {
                case "Received":
                    ReceivedSelected = !ReceivedSelected;
                    break;
                case "Sent":
                    SentSelected = !SentSelected;
                    break;
                case "Reversed":
                    ReversedSelected = !ReversedSelected;
                    break;
                case "Refunded":
                    RefundedSelected = !RefundedSelected;
                    break;
            }
            // Example: with Sent and Reversed ticked, the values Sent and Reveresed become the
            // display names "Submitted" and "Reversed". Other values use their enum name.
            SelectedStatusFlagsString = Names(SelectedStatuses().Select(s => s == PaymentStatuses.Sent ? "Submitted" : s == PaymentStatuses.Reveresed ? "Reversed" : s.ToString()));
        }

        /// <summary>
        /// Yields in a fixed order: Received, Sent, Reveresed, Refunded. It yields nothing when no
        /// box is ticked.
        /// </summary>
        IEnumerable<PaymentStatuses> SelectedStatuses()
        {
            if (ReceivedSelected)
                yield return PaymentStatuses.Received;
            if (SentSelected)
                yield return PaymentStatuses.Sent;
            if (ReversedSelected)
                yield return PaymentStatuses.Reveresed;
            if (RefundedSelected)
                yield return PaymentStatuses.Refunded;
        }

        public override void ApplyFilter()
        {
            // Copied to a list once, so the iterator does not run again for each payment.
            var statuses = SelectedStatuses().ToList();
            // With no status ticked, status does not restrict the result. With only Refunded
            // ticked, only Refunded payments that also pass MatchesFilter are kept. Each call
            // replaces Payments with a new collection.
            Payments = new ObservableCollection<PaymentModel>(allPayments.Where(p => (statuses.Count == 0 || statuses.Contains(p.Status))
                && MatchesFilter(p.BuildingId, p.UnitId, p.TenantID, p.Date, p.Amount, p.TenantName, p.Address)));
        }
    }

    public class PaymentsPage : PlainListPage
    {
        /// <summary>
        /// Each line is "path" or "path|format". Amount 1234.5 shows as "$1,234.50" under an en-US
        /// culture.
        /// </summary>
        public PaymentsPage() : base("Payments", "Payments", null, "TenantName", "Address", "Amount|${0:N2}", "Date|{0:MM/dd/yyyy}", "Status")
        {
            // Adds the Filter and Apply buttons and a slot above the list that shows FilterView.
            AddFilter();
        }
    }
}
