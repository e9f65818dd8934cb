using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PriviNix;

namespace MGDataAccessLibrary.Models
{
    public class TicketModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int TicketId { get; set; }
        public int TicketNumber { get; set; }
        public string TicketSubject { get; set; }
        public string Description { get; set; }
        public string WorkOrderName { get; set; }
        public int BuildingId { get; set; }
        public int? UnitId { get; set; }
        public int? TenantID { get; set; }
        public string TenantName { get; set; }
        public string Address { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public TicketStatus Status { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public TicketPriorities Priority { get; set; } = TicketPriorities.Medium;
        public int? CategoryID { get; set; }
        public List<int> TagIds { get; set; } = new List<int>();
        public List<int> AssignedUserIds { get; set; } = new List<int>();
        public DateTime? DueDate { get; set; }
        public int NumberOfReplies { get; set; }
        public DateTime TicketCreateTime { get; set; }
        public List<string> Attachments { get; set; } = new List<string>();
    }
}
