/*
 * A month-grid date picker: the constructor fills CalendarGrid with one tappable label per day of
 * the current month, placed by weekday column and week row. Each tap runs OnDayTapped, which sets
 * SelectedDates as a one-day range or, when multiple selection is on, as a range between two
 * tapped days. Each change to SelectedDates, including one pushed in by a two-way binding,
 * repaints the day backgrounds through UpdateSelection. Both OnDayTapped and UpdateSelection
 * depend on the month and rangeStart fields kept by the grid builder and the tap handler.
 */
using System;
using CustomCalendar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriviNix.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarView : ContentView
    {
        /// <summary>
        /// Two-way, so a selection made by tapping flows back to the bound page model, and a value
        /// set from the page model repaints the grid through UpdateSelection.
        /// </summary>
        public static readonly BindableProperty SelectedDatesProperty = BindableProperty.Create(nameof(SelectedDates), typeof(DateRange), typeof(CalendarView), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CalendarView)bindable).UpdateSelection());

        /// <summary>
        /// Defaults to false; when true, a second tap extends the first tapped day into a range
        /// instead of replacing it.
        /// </summary>
        public static readonly BindableProperty AllowMultipleSelectionProperty = BindableProperty.Create(nameof(AllowMultipleSelection), typeof(bool), typeof(CalendarView), false);

        public DateRange SelectedDates
        {
            get => (DateRange)GetValue(SelectedDatesProperty);
            set => SetValue(SelectedDatesProperty, value);
        }

        public bool AllowMultipleSelection
        {
            get => (bool)GetValue(AllowMultipleSelectionProperty);
            set => SetValue(AllowMultipleSelectionProperty, value);
        }

        /// <summary>
        /// Always the first day of the shown month; UpdateSelection adds each label's day number
        /// minus one to it to get that label's date.
        /// </summary>
        DateTime month;
        /// <summary>
        /// The first day of a range being built, or null when no range is waiting for its second
        /// tap.
        /// </summary>
        DateTime? rangeStart;

        /// <summary>
        /// Trace with multiple selection on: tapping the 5th gives 5–5 with anchor 5, tapping the
        /// 2nd then gives 2–5 and clears the anchor, and tapping the 9th starts again at 9–9.
        /// Tapping the one selected day again, for example the 5th right after the first tap,
        /// clears the selection.
        /// </summary>
        void OnDayTapped(DateTime date)
        {
            if (SelectedDates != null && SelectedDates.StartDate == date && SelectedDates.EndDate == date)
            {
                SelectedDates = null;
                rangeStart = null;
            }
            else if (AllowMultipleSelection && rangeStart.HasValue)
            {
                SelectedDates = new DateRange(rangeStart.Value, date);
                rangeStart = null;
            }
            else
            {
                SelectedDates = new DateRange(date, date);
                rangeStart = date;
            }
        }

        void UpdateSelection()
        {
            foreach (var child in CalendarGrid.Children)
            {
                // Relies on every grid child being a Label whose text is a day number, as
                // UpdateCalendar builds them.
                var date = month.AddDays(int.Parse(((Label)child).Text) - 1);
                child.BackgroundColor = SelectedDates != null && SelectedDates.Contains(date) ? Color.FromHex("#E0EEFD") : Color.White;
            }
        }
        public CalendarView()
        {
            InitializeComponent();
            UpdateCalendar(DateTime.Now);
        }

        void UpdateCalendar(DateTime dateTime)
        {
            CalendarGrid.Children.Clear();
            month = new DateTime(dateTime.Year, dateTime.Month, 1);

            // DayOfWeek counts Sunday as 0, so a month starting on a Wednesday puts day 1 in
            // column 3 and day 5 in column 0 of row 1.
            int column = (int)new DateTime(dateTime.Year, dateTime.Month, 1).DayOfWeek;
            int daysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
            int row = 0;

            for (int i = 1; i <= daysInMonth; i++)
            {
                Label dayLabel = new Label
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
                // Declared inside the loop, so each tap handler keeps its own date rather than a
                // shared loop variable.
                var day = month.AddDays(i - 1);
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => OnDayTapped(day);
                dayLabel.GestureRecognizers.Add(tap);
                CalendarGrid.Children.Add(dayLabel, column, row);

                column++;
                // After the Saturday column the next day wraps to Sunday on a new row.
                if (column > 6)
                {
                    column = 0;
                    row++;
                }
            }
        }
    }
}
