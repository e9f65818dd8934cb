using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix.Controls
{
    [XamlFilePath("CalendarView.xaml")]
    public partial class CalendarView : ContentView
    {
        private Grid CalendarGrid;

        private void InitializeComponent()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CalendarView));
            CalendarGrid = this.FindByName<Grid>("CalendarGrid");
        }
    }
}
