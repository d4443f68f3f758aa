/*
 * Formats a nullable double for display with the format string given as the binding parameter, and
 * turns edited text back into a double or null.
 */
using System;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 值转换器，将Double?值转换为按parameter指定格式的字符串
    /// </summary>
    [ValueConversion(typeof(double?), typeof(string))]
    public class NullableDoubleToStringConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string format = (string)parameter;
            double dValue;
            // A null value, a missing or empty format, or text that fails to parse is returned
            // unchanged; example: 3.14159 with "F2" gives "3.14". Parsing uses the thread's
            // culture while formatting uses the binding culture.
            if (value != null && !string.IsNullOrEmpty(format) && double.TryParse(value.ToString(), out dValue))
            {
                return dValue.ToString(format, culture);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? convertedVelue = null;
            string strValue = (string)value;
            double dvalue;
            // Empty or unparseable text yields null rather than an error, so clearing the field
            // stores no value.
            if (!string.IsNullOrEmpty(strValue) && double.TryParse(strValue, out dvalue))
            {
                convertedVelue = dvalue;
            }

            return convertedVelue;
        }
    }
}
