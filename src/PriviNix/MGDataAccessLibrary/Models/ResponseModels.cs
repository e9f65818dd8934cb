using System.ComponentModel;

namespace MGDataAccessLibrary.Models
{
    public class LoginResponse : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string AccessToken { get; set; }
        public UserModel User { get; set; }
        public string PMCName { get; set; }
    }

    public class MessageResponse : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string Message { get; set; }
    }

    public class VersionModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string Version { get; set; }
    }

    public class DashboardModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public double TotalPaymentsThisWeek { get; set; }
        public double TotalPaymentsThisMonth { get; set; }
        public int NumberOfOpenTickets { get; set; }
        public int NumberOfTicketsWithNoReplay { get; set; }
    }
}
