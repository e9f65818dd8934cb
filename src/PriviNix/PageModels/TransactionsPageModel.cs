/*
 * Backs the bank transactions list. Init sets the filter page, loads accounts and then every
 * transaction, and applies the filter. ApplyFilter keeps transactions from the selected accounts
 * that also pass MatchesFilter on date, amount and text. ToggleFilterSection handles the date and
 * account sections here and passes any other section to the base.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MGDataAccessLibrary.Models;
using MGDataAccessLibrary.Services;
using PriviNix.Views;
using Xamarin.Forms;

namespace PriviNix
{
    public class TransactionsPageModel : BaseDetailPage
    {
        List<BankTransactionModel> allTransactions = new List<BankTransactionModel>();

        public ObservableCollection<BankTransactionModel> Transactions { get; set; }
        /// <summary>
        /// Starts empty so SelectedAccountString works before the load.
        /// </summary>
        public List<BankAccountModel> BankAccounts { get; set; } = new List<BankAccountModel>();
        public bool FilterDateRangeExpanded { get; set; }
        public bool FilterAccountsExpanded { get; set; }
        public string CalendarButtonText => SelectedDateRangeString;
        public string SelectedAccountString => Names(BankAccounts.Where(a => a.IsSelected).Select(a => a.Title));

        public ICommand OnBankAccountTapped => new Command<BankAccountModel>(account =>
        {
            account.IsSelected = !account.IsSelected;
            // SelectedAccountString is computed, and flipping IsSelected changes no property of
            // this model, so the change is raised by hand.
            RaisePropertyChanged(nameof(SelectedAccountString));
        });

        public override async void Init(object initData)
        {
            FilterView = new TransactionsFilterPage(this);
            BankAccounts = await DataAccessService.GetBankAccounts().Load();
            allTransactions = await DataAccessService.GetTransactions().Load();
            ApplyFilter();
        }

        protected override void ToggleFilterSection(string section)
        {
            // Any section other than "DueDates" or "Accounts" goes to the base class.
            if (section == "DueDates")
                FilterDateRangeExpanded = !FilterDateRangeExpanded;
            else if (section == "Accounts")
                FilterAccountsExpanded = !FilterAccountsExpanded;
            else
                base.ToggleFilterSection(section);
        }

        public override void ApplyFilter()
        {
            // With no account selected, transactions from every account are kept.
            var accounts = BankAccounts.Where(a => a.IsSelected).Select(a => a.BankAccountID).ToList();
            // Building, unit and tenant are passed as 0.
            Transactions = new ObservableCollection<BankTransactionModel>(allTransactions.Where(t => (accounts.Count == 0 || accounts.Contains(t.BankAccountID))
                && MatchesFilter(0, 0, 0, t.TransactionDate, t.Amount, t.ShortDescription, t.BankAccountName)));
        }
    }

    public class TransactionsPage : PlainListPage
    {
        /// <summary>
        /// Date shows as MM/dd/yyyy and Amount 1234.5 as "$1,234.50" under an en-US culture.
        /// </summary>
        public TransactionsPage() : base("Bank transactions", "Transactions", null, "TransactionDate|{0:MM/dd/yyyy}", "BankAccountName", "Amount|${0:N2}", "ShortDescription")
        {
            AddFilter();
        }
    }
}
