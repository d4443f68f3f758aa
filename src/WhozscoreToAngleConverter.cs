using System;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// Represents a converter that converts who z-score value to angle.
    /// </summary>
    [ValueConversion(typeof(double?), typeof(double))]
    public class WhozscoreToAngleConverter : IValueConverter
    {

        /// <summary>
        /// Converts who z-score value to angle.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each z-score unit maps to 21 degrees; for example, a z-score of -2 gives -42 and 3
            // gives 63.
            double offset = 21;
            double angle;
            // The value is parsed through ToString, so it goes by the current culture's number
            // format; null and unparseable values give angle 0.
            if (value != null && double.TryParse(value.ToString(), out angle))
            {
                // The result is a double, while the fallback 0 is a boxed int.
                return angle * offset;
            }
            return 0;
        }

        /// <summary>
        /// Only one-way bindings are supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
