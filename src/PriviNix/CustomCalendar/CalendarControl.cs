/*
 * Declares the highlight kinds and the callback delegates that take a DateRange or a
 * month-and-year DateTime.
 */
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace CustomCalendar
{
    public enum HighlightType
    {
        Dark,
        Light,
        Enabled,
        Disabled
    }

    public delegate void DateRangeHandler(DateRange dates);
    public delegate void CurrentMonthYearHandler(DateTime date);

}
