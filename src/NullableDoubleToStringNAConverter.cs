/*
 * A two-way converter between a nullable double and text. Display uses the binding's format
 * parameter and falls back to "NA"; input turns empty or unparseable text back into null.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(double?), typeof(string))]
    public class NullableDoubleToStringNAConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                object parameter, CultureInfo culture)
        {
            // The parameter is a numeric format string such as "0.00". Without one, the result is
            // "NA" even when a value is present.
            string format = (string)parameter;
            double doubleValue;
            if (value != null && !String.IsNullOrEmpty(format) &&
                Double.TryParse(value.ToString(), out doubleValue))
            {
                // For example, 12.5 with "0.00" gives "12.50", using the binding's culture.
                return doubleValue.ToString(format, culture);
            }
            else
            {
                return "NA";
            }
        }

        public object ConvertBack(object value, Type targetType,
                object parameter, CultureInfo culture)
        {
            double? ret = null;
            string strValue = (string)value;
            double doubleValue;
            // Empty or unparseable text, including "NA" itself, gives null. TryParse here uses the
            // current thread culture, not the culture argument.
            if (!String.IsNullOrEmpty(strValue) && Double.TryParse(strValue, out doubleValue))
            {
                ret = doubleValue;
            }
            return ret;
        }
    }
}
