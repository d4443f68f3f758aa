/*
 * WPF binding converter that shows a byte flag as text: exactly 1 becomes "是" and every other byte
 * becomes "否". Converting back from text throws NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(byte), typeof(String))]
    public class ByteToStringConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs a boxed byte; a null value throws NullReferenceException and a boxed
            // int throws InvalidCastException.
            byte b = (byte)value;
            if (b == 1)
            {
                return "是";
            }

            return "否";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
