/*
 * An inclusive span of calendar days that CalendarView uses both to hold its selection and to test
 * which days are highlighted.
 */
using System;

namespace CustomCalendar
{
    public class DateRange
    {
        public DateRange(DateTime startDate, DateTime endDate)
        {
            // Arguments may come in either order; (10th, 3rd) becomes 3rd to 10th.
            StartDate = startDate < endDate ? startDate : endDate;
            EndDate = startDate < endDate ? endDate : startDate;
        }

        public DateTime StartDate { get; }
        public DateTime EndDate { get; }

        /// <summary>
        /// Compares dates only, so any time of day on an end day counts.
        /// </summary>
        public bool Contains(DateTime date) => date.Date >= StartDate.Date && date.Date <= EndDate.Date;
    }
}
