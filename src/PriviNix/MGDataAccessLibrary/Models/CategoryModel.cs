using System.ComponentModel;

namespace MGDataAccessLibrary.Models
{
    public class CategoryModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        public bool IsSelected { get; set; }
        public bool IsEnabled { get; set; } = true;
        public string CheckBoxImage => IsSelected ? "checkbox_checked.png" : "checkbox_unchecked.png";
    }

    public class TagModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int TagID { get; set; }
        public string TagName { get; set; }
        public bool IsSelected { get; set; }
        public string CheckBoxImage => IsSelected ? "checkbox_checked.png" : "checkbox_unchecked.png";
    }
}
