using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PriviNix.Models;

namespace MGDataAccessLibrary.Models
{
    public class PaymentModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int PaymentId { get; set; }
        public int TenantID { get; set; }
        public string TenantName { get; set; }
        public int BuildingId { get; set; }
        public int UnitId { get; set; }
        public string Address { get; set; }
        public double Amount { get; set; }
        public DateTime Date { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public PaymentStatuses Status { get; set; }
    }
}
