/*
 * Two-way converter between nullable byte values and text. The forward direction returns the value
 * unchanged for the binding to format, and the back direction parses the text, giving null for
 * empty or unparseable input.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 值类型可空byte转字符串类型数据格式转换类
    /// </summary>
    [ValueConversion(typeof(Nullable<byte>), typeof(string))]
    public class NullableByteToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // byte格式转换为string格式时自动装换
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Nullable<byte> convertResult = null;
            string stringValue = (string)value;
            byte byteValue;

            // For example, "200" gives 200, while "300", "-1" or "abc" fail byte.TryParse and
            // yield null.
            if(!string.IsNullOrEmpty(stringValue) && byte.TryParse(stringValue, out byteValue))
            {
                convertResult = byteValue;
            }
            return convertResult;
        }
    }
}
