/*
 * Turns a numeric state into a brush for WPF bindings. The bound value is the state, and the
 * converter parameter picks fill (1) or stroke (2). The color comes from GrowthCurveHelper, and
 * converting back throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(int), typeof(object))]
    public class DbConnectionStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return null;
            }

            int state;
            int flag;

            // Both inputs are parsed from their ToString text, so a boxed int and a string such as
            // "2" work alike; any text that does not parse gives null.
            if (int.TryParse(value.ToString(), out state)
                && int.TryParse(parameter.ToString(), out flag))
            {
                Color color = Colors.Transparent;

                // 1 -- fill, 2 -- stroke
                if (flag == 1)
                {
                    color = GrowthCurveHelper.GetDbConnectionStateFillColor(state);
                }
                else if (flag == 2)
                {
                    color = GrowthCurveHelper.GetDbConnectionStateStrokeColor(state);
                }

                // Transparent means no color here: an unknown flag, or a helper that returns
                // Transparent, yields null rather than a see-through brush.
                if (color != Colors.Transparent)
                {
                    return new SolidColorBrush(color);
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
