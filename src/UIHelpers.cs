using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

using System.Windows.Markup;

using System.Windows.Media.Animation;
using System.Windows.Media;

namespace Cyriza.WinApp.GrowthCurve
{
    #region DateToStringConverter
    /// <summary>
    /// ValueConverter for Converted Date.
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Convert.
        /// <para>Converts from Date to Text.</para>
        /// </summary>
        /// <param name="value">Date.</param>
        /// <param name="targetType">Target Type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">CultureInfo.</param>
        /// <returns>String.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // A non-null value of any type other than DateTime throws InvalidCastException.
            DateTime date = (DateTime)value;

            // DateTime.MinValue stands for "no date" and shows as blank. ConvertBack returns
            // MinValue for blank or bad text, so the round trip stays consistent.
            if (date != DateTime.MinValue)
            {
                // Formats with the current thread culture, not the culture argument.
                return date.ToShortDateString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Convert back.
        /// <para>Converts from Text to Date.</para>
        /// </summary>
        /// <param name="value">Text.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">CultureInfo.</param>
        /// <returns>Date.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // A DateTime is passed back unchanged.
                if (value is DateTime)
                {
                    return value;
                }
                string text = value.ToString();
                DateTime date;
                // Parses with the current thread culture.
                if (DateTime.TryParse(text, out date))
                {
                    return date;
                }
            }

            // Null or unparsable text becomes MinValue rather than a binding error.
            return DateTime.MinValue;
        }

        #endregion
    }
    #endregion
    #region GrowthStateToColorConverter
    /// <summary>
    /// ValueConverter for Converted State.
    /// </summary>
    [ValueConversion(typeof(int), typeof(object))]
    public class GrowthStateToColorConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Convert.
        /// <para>Converts from Int to Brush.</para>
        /// </summary>
        /// <param name="value">Int value.</param>
        /// <param name="targetType">Target Type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">CultureInfo.</param>
        /// <returns>Brush.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter parameter picks the colour kind: 1 for fill, 2 for stroke.
            if (value == null || parameter == null)
            {
                return null;
            }

            int state;
            int type;
            // Both value and parameter must be integer text. Otherwise the result is null.
            if (int.TryParse(value.ToString(), out state)
                && int.TryParse(parameter.ToString(), out type))
            {
                Color brushColor = Colors.Transparent;
                if (type == 1)//背景色
                {
                    brushColor = WhoHelper.GetGrowthStateFillColor(state);
                }
                else if (type == 2)// 边线颜色
                {
                    brushColor = WhoHelper.GetGrowthStateStrokeColor(state);
                }

                // Transparent, from an unknown state or kind, gives null, so no brush is applied.
                if (brushColor != Colors.Transparent)
                {
                    return new SolidColorBrush(brushColor);
                }
            }

            return null;
        }

        /// <summary>
        /// Convert back.
        /// <para>Converting from Brush to Int is not supported.</para>
        /// </summary>
        /// <param name="value">Brush.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">CultureInfo.</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
    #endregion
}
