using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;

namespace MGDataAccessLibrary.Models
{
    public class AmenityModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int Id { get; set; }
        public int BuildingId { get; set; }
        public string Name { get; set; }
        public string LinkUrl { get; set; }
        public double BookingFee { get; set; }
        public double SecurityDepositFee { get; set; }
        public bool IsSelected { get; set; }
    }

    public class BookingModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int Id { get; set; }
        public int AmenityId { get; set; }
        public string AmenityName { get; set; }
        public int BuildingId { get; set; }
        public int TenantID { get; set; }
        public string TenantName { get; set; }
        public DateTime Date { get; set; }
        [JsonConverter(typeof(HourMinuteConverter))]
        public TimeSpan TimeFrom { get; set; }
        [JsonConverter(typeof(HourMinuteConverter))]
        public TimeSpan TimeTo { get; set; }
        public string Status { get; set; } = "Pending";
        public double BookingFee { get; set; }
        public double SecurityDepositFee { get; set; }
        public bool IsPaid { get; set; }
        public string GuestList { get; set; }
        public string LinkUrl { get; set; }
        public List<string> Comments { get; set; } = new List<string>();
        public string Note { get; set; }
        public bool CanBeApproved => Status == "Pending";
        public bool CanBeDeclined => Status == "Pending";
    }

    public class HourMinuteConverter : JsonConverter<TimeSpan>
    {
        public override void WriteJson(JsonWriter writer, TimeSpan value, JsonSerializer serializer) => writer.WriteValue(value.ToString(@"hh\:mm", CultureInfo.InvariantCulture));
        public override TimeSpan ReadJson(JsonReader reader, Type objectType, TimeSpan existingValue, bool hasExistingValue, JsonSerializer serializer) =>
            reader.Value is string s && s.Length > 0 ? TimeSpan.Parse(s, CultureInfo.InvariantCulture) : reader.Value is TimeSpan t ? t : default;
    }
}
