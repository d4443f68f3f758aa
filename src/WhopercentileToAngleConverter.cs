/*
 * Maps a WHO percentile to a rotation angle by centring on 50 and scaling by 2.5 per percentile
 * point.
 */
using System;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 值转换器，将WHO系统的percentile值转换为Angle值。
    /// </summary>
    [ValueConversion(typeof(double?), typeof(double))]
    public class WhopercentileToAngleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double rate = 2.5;
            double dValue;
            // Example: 50 gives 0 and 90 gives 100, while 0 and 100 give -125 and 125; null or
            // non-numeric input gives 0.
            if (value != null && double.TryParse(value.ToString(), out dValue))
            {
                return (dValue - 50) * rate;
            }

            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing leaves the source unchanged, so the conversion is one-way.
            return Binding.DoNothing;
        }

    }
}
