using System;
using System.ComponentModel;

namespace MGDataAccessLibrary.Models
{
    public class BankAccountModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int BankAccountID { get; set; }
        public string BankAccountName { get; set; }
        public string BankAccountNumber { get; set; }
        public string Title => $"{BankAccountName} ****{(BankAccountNumber?.Length > 4 ? BankAccountNumber.Substring(BankAccountNumber.Length - 4) : BankAccountNumber)}";
        public bool IsSelected { get; set; }
        public string CheckBoxImage => IsSelected ? "checkbox_checked.png" : "checkbox_unchecked.png";
    }

    public class BankTransactionModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int BankTransactionNumber { get; set; }
        public int BankAccountID { get; set; }
        public string BankAccountName { get; set; }
        public DateTime TransactionDate { get; set; }
        public double Amount { get; set; }
        public string ShortDescription { get; set; }
    }
}
