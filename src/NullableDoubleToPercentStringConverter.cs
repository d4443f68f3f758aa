/*
 * WPF one-way binding converter that shows a fraction as a percentage, using ConverterParameter as
 * a numeric format string. For example, 0.1234 with "F1" becomes "12.3%". ConvertBack throws.
 */
using System;

using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 将 Nullable[Double] 转换为百分比字符串
    /// </summary>
    [ValueConversion(typeof(double?), typeof(string))]
    public class NullableDoubleToPercentStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // A non-string parameter throws InvalidCastException. A null or empty format, a null
            // value or a non-numeric value makes Convert return the input unchanged.
            string format = (string)parameter;

            double temp;

            if ((value != null) && !string.IsNullOrEmpty(format) && double.TryParse(value.ToString(), out temp))
            {
                if (temp == 1)
                {
                    return "100%";
                }
                else
                {
                    return (temp * 100).ToString(format, culture) + "%";
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
