using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MGDataAccessLibrary.Models
{
    public class TenantModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int TenantID { get; set; }
        public string TenantFirstName { get; set; }
        public string TenantLastName { get; set; }
        public string FullName => $"{TenantFirstName} {TenantLastName}".Trim();
        public string TenantEmailAddress { get; set; }
        public string TenantHomePhone { get; set; }
        public string TenantCellPhone { get; set; }
        public bool IsActive { get; set; }
        public List<UnitModel> TenantUnits { get; set; } = new List<UnitModel>();
        public string FirstUnitAddress => TenantUnits?.FirstOrDefault()?.ShortAddress ?? "";
        public bool IsSelected { get; set; }
        public string CheckBoxImage => IsSelected ? "checkbox_checked.png" : "checkbox_unchecked.png";
    }
}
