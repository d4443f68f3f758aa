/*
 * One-way WPF binding converter that turns a birth date into an age string measured against the
 * current clock, using WhoHelper.CalculateAge.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(DateTime), typeof(String))]
    public class BirthDateToAgeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed DateTime; null or any other type throws on this cast.
            DateTime birthday = (DateTime)value;
            String age = WhoHelper.CalculateAge(DateTime.Now, birthday);
            return age;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so bindings using this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
