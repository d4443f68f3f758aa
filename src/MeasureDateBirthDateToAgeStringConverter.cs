/*
 * Multi-binding converter that formats a measurement date from two values, the measure date first
 * and the birth date second, optionally with the age at that date.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    public class MeasureDateBirthDateToAgeStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String output = String.Empty;
            // Any non-null parameter switches to label-only output, which is just the age. A
            // parameter that is not a string throws on this cast.
            String labelOnly = (String)parameter;

            // Any other count of values, or a measure date that cannot be parsed, yields an empty
            // string.
            if (values.Length == 2)
            {
                DateTime MeasureDate, BirthDate;
                String Age = String.Empty;

                if (DateTime.TryParse(System.Convert.ToString(values[0]), out MeasureDate))
                {
                    output = MeasureDate.ToShortDateString();

                    // If the birth date cannot be parsed, Age stays empty, so the default mode
                    // produces the short date followed by empty parentheses.
                    if (DateTime.TryParse(System.Convert.ToString(values[1]), out BirthDate))
                    {
                        Age = WhoHelper.CalculateAge(MeasureDate, BirthDate);
                    }

                    // With both dates parsed and no parameter, the result is the short date
                    // followed by the age in parentheses; with a parameter, it is the age alone.
                    if (labelOnly == null)
                    {
                        output += " (" + Age + ")";
                    }
                    else
                    {
                        output = Age;
                    }
                }
            }

            return output;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
