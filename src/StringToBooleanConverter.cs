/*
 * Two-way converter between a string and whether that string equals the one given as the converter
 * parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 输入值类型为String，输出值类型为Bool
    /// 1. 传入参数 == String
    /// </summary>
    [ValueConversion(typeof(string), typeof(Boolean))]
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            String param = (String)parameter;
            String val = (string)value;
            // Uses string equality, so two nulls also give true; for example, value "A" with
            // parameter "A" gives true.
            if (val == param)
            {
                return true;
            }
            return false;
        }

        public Object ConvertBack(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            String param = (String)parameter;
            Boolean val = (Boolean)value;
            // True converts back to the parameter; false returns UnsetValue, so the binding writes
            // nothing to its source.
            if (val == true)
            {
                return param;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
