using System.Collections.Generic;
using System.ComponentModel;

namespace MGDataAccessLibrary.Models
{
    public class BuildingModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int BuildingId { get; set; }
        public string BuildingName { get; set; }
        public string BuildingShortAddress { get; set; }
        public string BuildingDescription => $"{BuildingName} - {BuildingShortAddress}";
        public List<UnitModel> Units { get; set; } = new List<UnitModel>();
        public int UnitCount => Units?.Count ?? 0;
        public bool IsSelected { get; set; }
        public string CheckBoxImage => IsSelected ? "checkbox_checked.png" : "checkbox_unchecked.png";
    }

    public class UnitModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int UnitId { get; set; }
        public int BuildingId { get; set; }
        public string UnitName { get; set; }
        public string ShortAddress { get; set; }
        public bool IsSelected { get; set; }
        public string CheckBoxImage => IsSelected ? "checkbox_checked.png" : "checkbox_unchecked.png";
    }
}
