/*
 * Data shapes that the data access calls send and receive as JSON through Newtonsoft, and that
 * list pages bind to. Types deriving from Selectable carry a selection flag and a check box icon
 * derived from it, and the SelectOnly extension gives any list of them single-choice behaviour.
 * Several types add read-only properties that build display text from stored fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PriviNix;
using PriviNix.Models;

namespace MGDataAccessLibrary.Models
{
    public class Model : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class Selectable : Model
    {
        /// <summary>
        /// A UI selection flag set by the pages.
        /// </summary>
        public bool IsSelected { get; set; }
        /// <summary>
        /// Derived each time it is read, so it follows the current IsSelected value.
        /// </summary>
        public string CheckBoxImage => BoolToCheckBoxIconSource.Icon(IsSelected);
    }

    public static class Selection
    {
        /// <summary>
        /// Compares by reference: only the very instance passed in is selected. Passing null clears
        /// the whole list.
        /// </summary>
        public static void SelectOnly(this IEnumerable<Selectable> items, Selectable chosen)
        {
            foreach (var item in items)
                item.IsSelected = item == chosen;
        }
    }

    public class AmenityModel : Selectable
    {
        public int Id { get; set; }
        public int BuildingId { get; set; }
        public string Name { get; set; }
        public string LinkUrl { get; set; }
        public double BookingFee { get; set; }
        public double SecurityDepositFee { get; set; }
    }

    public class BookingModel : Model
    {
        public int Id { get; set; }
        public int AmenityId { get; set; }
        public string AmenityName { get; set; }
        public int BuildingId { get; set; }
        public int TenantID { get; set; }
        public string TenantName { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        public string Status { get; set; } = "Pending";
        public double BookingFee { get; set; }
        public double SecurityDepositFee { get; set; }
        public bool IsPaid { get; set; }
        public string GuestList { get; set; }
        public string LinkUrl { get; set; }
        public List<string> Comments { get; set; } = new();
        public string Note { get; set; }
        /// <summary>
        /// Both are true only while Status is "Pending", which is also the default for a new
        /// booking.
        /// </summary>
        public bool CanBeApproved => Status == "Pending";
        public bool CanBeDeclined => Status == "Pending";
    }

    public class BankAccountModel : Selectable
    {
        public int BankAccountID { get; set; }
        public string BankAccountName { get; set; }
        public string BankAccountNumber { get; set; }
        /// <summary>
        /// Shows the last four characters: "Checking" with "12345678" gives "Checking ****5678",
        /// and a three-character number shows in full. A null number gives "Checking ****".
        /// </summary>
        public string Title => $"{BankAccountName} ****{BankAccountNumber?.Substring(Math.Max(0, BankAccountNumber.Length - 4))}";
    }

    public class BankTransactionModel
    {
        public int BankTransactionNumber { get; set; }
        public int BankAccountID { get; set; }
        public string BankAccountName { get; set; }
        public DateTime TransactionDate { get; set; }
        public double Amount { get; set; }
        public string ShortDescription { get; set; }
    }

    public class BuildingModel : Selectable
    {
        public int BuildingId { get; set; }
        public string BuildingName { get; set; }
        public string BuildingShortAddress { get; set; }
        public string BuildingDescription => $"{BuildingName} - {BuildingShortAddress}";
        public List<UnitModel> Units { get; set; } = new();
        /// <summary>
        /// Counts the Units list, which starts empty, so a building with no units gives 0.
        /// </summary>
        public int UnitCount => Units.Count;
    }

    public class UnitModel : Selectable
    {
        public int UnitId { get; set; }
        public int BuildingId { get; set; }
        public string UnitName { get; set; }
        public string ShortAddress { get; set; }
    }

    public class CategoryModel : Selectable
    {
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        public bool IsEnabled { get; set; } = true;
    }

    public class TagModel : Selectable
    {
        public int TagID { get; set; }
        public string TagName { get; set; }
    }

    public class NotificationModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public DateTime Date { get; set; }
    }

    public class PaymentModel : Model
    {
        public int PaymentId { get; set; }
        public int TenantID { get; set; }
        public string TenantName { get; set; }
        public int BuildingId { get; set; }
        public int UnitId { get; set; }
        public string Address { get; set; }
        public double Amount { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Written and read as the enum member name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public PaymentStatuses Status { get; set; }
    }

    public class LoginResponse
    {
        /// <summary>
        /// Public fields, which Newtonsoft fills as it does properties.
        /// </summary>
        public string AccessToken;
        public UserModel User;
        public string PMCName;
    }

    public class MessageResponse
    {
        public string Message;
        public string Version;
    }

    public class DashboardModel
    {
        public double TotalPaymentsThisWeek;
        public double TotalPaymentsThisMonth;
        public int NumberOfOpenTickets;
        public int NumberOfTicketsWithNoReplay;
    }

    public class TenantModel : Selectable
    {
        public int TenantID { get; set; }
        public string TenantFirstName { get; set; }
        public string TenantLastName { get; set; }
        /// <summary>
        /// Trim drops the space left by a missing part, so "Ann" with no last name gives "Ann".
        /// </summary>
        public string FullName => $"{TenantFirstName} {TenantLastName}".Trim();
        public string TenantEmailAddress { get; set; }
        public string TenantHomePhone { get; set; }
        public string TenantCellPhone { get; set; }
        public bool IsActive { get; set; }
        public List<UnitModel> TenantUnits { get; set; } = new();
        /// <summary>
        /// The first unit's address, or "" when the tenant has no units.
        /// </summary>
        public string FirstUnitAddress => TenantUnits.FirstOrDefault()?.ShortAddress ?? "";
    }

    public class TicketModel : Model
    {
        public int TicketId { get; set; }
        public int TicketNumber { get; set; }
        public string TicketSubject { get; set; }
        public string Description { get; set; }
        public string WorkOrderName { get; set; }
        public int BuildingId { get; set; }
        /// <summary>
        /// Null means no unit, tenant, category or due date was chosen.
        /// </summary>
        public int? UnitId { get; set; }
        public int? TenantID { get; set; }
        public string TenantName { get; set; }
        public string Address { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public TicketStatus Status { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public TicketPriorities Priority { get; set; } = TicketPriorities.Medium;
        public int? CategoryID { get; set; }
        public List<int> TagIds { get; set; } = new();
        public List<int> AssignedUserIds { get; set; } = new();
        public DateTime? DueDate { get; set; }
        public int NumberOfReplies { get; set; }
        public DateTime TicketCreateTime { get; set; }
        public List<string> Attachments { get; set; } = new();
    }

    public class UserModel : Selectable
    {
        public int UserID { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserFullName => $"{UserFirstName} {UserLastName}".Trim();
        public string UserEmailAddress { get; set; }
        public int Permissions { get; set; }
    }
}
