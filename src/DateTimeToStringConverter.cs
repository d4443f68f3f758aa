/*
 * Formats a bound DateTime as year/month/day with a 24-hour time for one-way display, and turns
 * null and DateTime.MinValue into an empty string.
 */
using System;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 时间值转换器
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Any non-null value that is not a boxed DateTime makes this cast throw
            // InvalidCastException.
            DateTime date = (DateTime)value;
            if (date != DateTime.MinValue)
            {
                // "HH" is the 24-hour clock, so 14:05 shows as 14:05.
                return date.ToString("yyyy/MM/dd HH:mm:ss");
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back from text is refused, so bindings that use this converter must be
            // one-way.
            throw new NotSupportedException();
        }
    }
}
