/*
 * Maps an edition code string to one of three display labels for WPF bindings, in one direction
 * only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(string), typeof(string))]
    public class StringToPublishVersionConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// value must be a string or null; any other type fails the cast with InvalidCastException.
        /// </summary>
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            const string sharingVersionString = "(共享版)";
            const string professionalVersionString = "(专业版)";
            const string enterpriseVersionString = "(企业版)";

            string editionString = (string)value;

            string publishVersionString;

            // "1" and "2" select the professional and enterprise labels; "0", null and any other
            // text fall to the sharing label, since a null string matches no case.
            switch (editionString)
            {
                case "1":
                    publishVersionString = professionalVersionString;
                    break;
                case "2":
                    publishVersionString = enterpriseVersionString;
                    break;
                case "0":
                default:
                    publishVersionString = sharingVersionString;
                    break;
            }

            return publishVersionString;
        }

        /// <summary>
        /// Always throws NotSupportedException, so a two-way binding that writes back through this
        /// converter fails.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
