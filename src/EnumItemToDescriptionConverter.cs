/*
 * A one-way WPF converter that turns an enum value into display text. It reads the
 * LocalizableDescriptionAttribute on the enum member's field and falls back to the member name
 * when there is no description.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Reflection;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(object), typeof(string))]
    public class EnumItemToDescriptionConverter : IValueConverter
    {
        #region IValueConverter Members

        // Convert an enum item to description
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) 
        {
            // A null value or one whose text is empty is passed through unchanged.
            if (value == null || value.ToString() == String.Empty)
                return value;

            // This assumes value is an enum member, so that its ToString output names a public
            // static field of its type.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            LocalizableDescriptionAttribute[] attributes =
                (LocalizableDescriptionAttribute[])fi.GetCustomAttributes(typeof(LocalizableDescriptionAttribute), false);
            // Only the first attribute is read; an empty Description falls back to the member
            // name.
            if (attributes.Length > 0 && !string.IsNullOrEmpty(attributes[0].Description))
                return attributes[0].Description;
            else
                return value.ToString();
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) 
        {
            // Only display is supported; any two-way binding through this converter throws here.
            throw new NotImplementedException();
        }

        #endregion
    }

}
