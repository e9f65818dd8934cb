using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NCalendarView : ContentView
    {
        public NCalendarView()
        {
            InitializeComponent();
            UpdateCalendar(DateTime.Now);
        }

        void UpdateCalendar(DateTime dateTime)
        {
            CalendarGrid.Children.Clear();

            int Start = (int)new DateTime(dateTime.Year, dateTime.Month, 1).DayOfWeek;
            int Number = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
            int Row = 0;

            for (int i = 1; i <= Number; i++)
            {
                Label Lbl = new Label
                {
                    FontSize = 15,
                    TextColor = (i > 31) ? Color.FromHex("#868DA0") : Color.FromHex("#868DA0"),
                    Opacity = (i > 31) ? 0.5 : 1,
                    BackgroundColor = Color.White,
                    Text = (i > 31) ? (i - 31).ToString() : i.ToString(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0,8,0,8),

                };
                CalendarGrid.Children.Add(Lbl, Start, Row);

                Start++;
                if (Start > 6)
                {
                    Start = 0;
                    Row++;
                }
            }
        }
    }
}
