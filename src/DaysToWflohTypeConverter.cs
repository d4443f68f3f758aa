/*
 * Converts a child's age in days into the weight-for-length or weight-for-height chart type, for
 * one-way binding.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(Int32), typeof(CalculateType))]
    public class DaysToWflohTypeConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            Int32 days;
            // Ages over 730 days give WFH, so 730 gives WFL and 731 gives WFH. Unparsable or
            // negative input falls back to WFL.
            if (Int32.TryParse(value.ToString(), out days) && days >= 0)
            {
                if (days > 730) return CalculateType.WFH;
                else return CalculateType.WFL;
            }
            else return CalculateType.WFL;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
