/*
 * One-way value converters for XAML bindings; every ConvertBack throws NotSupportedException.
 * Formats.En pins currency and time output to US formatting regardless of the device culture.
 * ResourceColor reads named colors from the application's resource dictionary. Page models also
 * call some converters directly as formatters.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PriviNix
{
    static class Formats
    {
        public static readonly CultureInfo En = CultureInfo.GetCultureInfo("en-US");
    }

    static class ResourceColor
    {
        /// <summary>
        /// The cast requires the resource under the key to be a Color.
        /// </summary>
        public static Color Get(string key) => (Color)Application.Current.Resources[key];
    }

    public class FilterFieldStringToColor : IValueConverter
    {
        /// <summary>
        /// Greys a filter field that is null, empty, not a string, or equal to "All", and uses the
        /// primary color once the field shows an actual restriction.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => string.IsNullOrEmpty(value as string) || (string)value == BaseDetailPage.AllWord ? ResourceColor.Get("Grey-Mid-1") : ResourceColor.Get("Primary");

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class BoolToCheckBoxIconSource : IValueConverter
    {
        /// <summary>
        /// Only a boxed true counts as checked; null or any other value gives the unchecked icon.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Icon(value is true);

        /// <summary>
        /// Static so that code can pick the icon without going through a binding.
        /// </summary>
        public static string Icon(bool isChecked) => isChecked ? "checkbox_checked.png" : "checkbox_unchecked.png";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class RowViewIsExpandedToRowIcon : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Icon(value is true);

        public static string Icon(bool expanded) => expanded ? "chevron_down.png" : "chevron_right.png";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class DoubleToCurrencyString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Convert.ToDouble(value ?? 0d).ToString("C", Formats.En);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class BoolToOpacityConverter : IValueConverter
    {
        /// <summary>
        /// Full opacity for true; false, null or any non-bool gives half opacity.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? 1d : 0.5d;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class UrlToImageSource : IValueConverter
    {
        /// <summary>
        /// Only absolute URIs produce an image; relative strings or non-string values return null,
        /// so no image is shown.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string url && Uri.TryCreate(url, UriKind.Absolute, out var uri) ? ImageSource.FromUri(uri) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class TimeSpanToTimeConverter : IValueConverter
    {
        /// <summary>
        /// Adds the span to today's midnight so it can be formatted as a time of day: 14:30 becomes
        /// "2:30 PM". A span of a day or more shows only its time-of-day part. Non-TimeSpan values
        /// give an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is TimeSpan time ? DateTime.Today.Add(time).ToString("h:mm tt", Formats.En) : "";

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class EnabledStateToTextColorConverter : IValueConverter
    {
        /// <summary>
        /// True gives dark grey text; false, null or any other value gives light grey.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? ResourceColor.Get("Grey-Dark-1") : ResourceColor.Get("Grey-Light-1");

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
