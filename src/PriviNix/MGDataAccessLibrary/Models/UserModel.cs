using System.ComponentModel;

namespace MGDataAccessLibrary.Models
{
    public class UserModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int UserID { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserFullName => $"{UserFirstName} {UserLastName}".Trim();
        public string UserEmailAddress { get; set; }
        public int Permissions { get; set; }
        public bool IsSelected { get; set; }
        public string CheckBoxImage => IsSelected ? "checkbox_checked.png" : "checkbox_unchecked.png";
    }
}
