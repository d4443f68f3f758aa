/*
 * Converts between a possibly-null integer code and a PALGroup value for binding. Codes 1, 2 and 3
 * map to Light, Middle and Heavy, and Light is the fallback.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(int), typeof(object))]
    public class NullableIntToPALEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // 默认值是轻
            PALGroup result = PALGroup.Light;
            // Null returns the Light default, as do text that cannot be parsed and codes outside 1
            // to 3, such as 0 or 4.
            if (value == null)
            {
                return result;
            }

            int param;
            // Parsing the value's string form accepts boxed integers and numeric strings alike.
            if (int.TryParse(value.ToString(), out param))
            {
                switch (param)
                {
                    case 1:
                        result = PALGroup.Light;
                        break;
                    case 2:
                        result = PALGroup.Middle;
                        break;
                    case 3:
                        result = PALGroup.Heavy;
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a value that is not a PALGroup yields UnsetValue, so the binding leaves the
            // source unchanged.
            if (value == null || !(value is PALGroup))
            {
                return DependencyProperty.UnsetValue;
            }

            PALGroup cfg = (PALGroup)value;
            // Returns the enum's underlying integer rather than reversing the switch in Convert.
            int result = (int)cfg;
            return result;
        }
    }
}
