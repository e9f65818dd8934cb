using System;
using System.Security.Cryptography;
using System.Windows.Input;
using FreshMvvm;
using PriviNix.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriviNix
{
    /// <summary>
    /// Defines list of enumeration values for shortcut settings API key 
    /// </summary>
    public enum APIkeys
    {
        /// <summary>
        /// Each member name is also a Preferences key, because Settings stores values under
        /// key.ToString(). Renaming a member changes its key, and values saved under the old name
        /// are no longer read.
        /// </summary>
        TotalPaymentsThisWeek,
        TotalPaymentsThisMonth,
        NumberOfOpenTickets,
        NumberOfTicketsWithNoReplay,
        StartWeek,
        StartMonth,
        AccessToPayments,
        AccessToTenants,
        AccessToMaintenance,
        AccessToMailer,
        AccessToken,
        UserInfo,
        /// <summary>
        /// API Key defining Permission 
        /// </summary>
        Permissions,
        UserFirstName,
        UserLastName,
        PMCInfo,
        PMCName
    }

    /// <summary>
    /// Active is 0, so it is also the default value of a TenantStatus.
    /// </summary>
    public enum TenantStatus
    {
        Active = 0,     
        Inactive,       
        All             
    }

    public enum TicketStatus
    {
        /// <summary>
        /// All is -1 so that Open keeps 0 and stays the default. TicketModel sends the status by
        /// member name, so renaming a member changes the JSON.
        /// </summary>
        All = -1,
        Open = 0,
        Closed
    }

    public enum Orientation
    {
        Portrait,
        LandscapeLeft,
        LandscapeRight,
        None
    }

    public enum SpeedOptions
    {
        Normal,
        SlowMo
    }

    public enum CommentTypes
    {
        Resident,
        Internal,
        Management,
        WorkOrder,
        Event,
        Access
    }

    /// <summary>
    /// Every value is a single bit, so permissions combine with | and are tested with &amp;. No
    /// member uses bit 1. Settings stores the combined value as a plain int.
    /// </summary>
    [Flags]
    public enum UserPermissions
    {
        None = 0,
        CanAccessPayments = 2,
        CanAccessTickets = 4,
       /// <summary>
       /// Tenant Management and Tenant Validation
       /// </summary>
        CanAccessTenants = 8,
        [Obsolete("This may be removed in future API versions")]
        CanAccessMailer = 16,        
        /// <summary>
        /// Public: Message Staff and Message Residents - Internal and Public
        /// </summary>
        CanReplyPublicly = 32, 
        /// <summary>
        /// Private: Message Staff or Instruct Vendor and Conversation Notes - Internal and Management
        /// </summary>
        CanReplyInternally = 64, 
        /// <summary>
        /// Approve New Tenants & Units
        /// </summary>
        CanApproveNewTenantsUnits = 128,
        /// <summary>
        /// Add Workorders and Events
        /// </summary>
        CanAddWorkordersAndEvents = 256, 
        CanEditTicketDetails = 512,
        /// <summary>
        /// Amenities
        /// </summary>
        CanAccessAmenities = 1024
    }

    /// <summary>
    /// TicketModel sends the priority by member name, so renaming a member changes the JSON.
    /// </summary>
    public enum TicketPriorities
    {
        Low,
        Medium,
        High
    }

    public enum CheckListActions
    {
        OnAdd,
        OnCheck,
        OnEdit,
        OnUnCheck,
        OnCompleteTask
    }
}
