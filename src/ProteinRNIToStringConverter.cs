/*
 * Joins two bound values into display text, using the converter parameter as the numeric format. A
 * first value alone gives a single number, and both values give "low-high". A wrong value count or
 * a null first value yields an empty string, and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(object), typeof(string))]
    public class ProteinRNIToStringConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;

            string format = (string)parameter;
            if (values.Length == 2)
            {
                if (values[0] != null)
                {
                    double value1, value2;
                    if (values[1] == null)
                    {
                        // Values are read through ToString and double.TryParse, and a value that
                        // fails to parse leaves the result empty rather than raising an error.
                        if (double.TryParse(values[0].ToString(), out value1))
                        {
                            // With parameter "0.0", values 25 and null give "25.0", while 25 and
                            // 30 give "25.0-30.0".
                            result = value1.ToString(format, culture);
                        }
                    }
                    else
                    {
                        if (double.TryParse(values[0].ToString(), out value1) &&
                            double.TryParse(values[1].ToString(), out value2))
                        {
                            result = value1.ToString(format, culture) + "-" + value2.ToString(format, culture);
                        }
                    }
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
