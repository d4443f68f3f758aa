/*
 * Multi-value converter that turns a month age, a measure date, an optional gained date and a
 * milestone-type parameter into a brush whose colour MilestoneHelper chooses. It falls back to
 * light gray on any unusable input.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 依赖多个输入值
    /// Value0: 生理月龄(Int)
    /// Value1: 测量日期(DateTime)
    /// Value2: 获得日期(DateTime)
    /// 采用参数传入：
    /// MilestoneType
    /// </summary>
    [ValueConversion(typeof(Object[]), typeof(Object))]
    public class MilestoneDateToColorConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Color color = Colors.LightGray;
            if (values.Length == 3 && values[0] != null && values[1] != null && parameter != null)
            {
                byte nl = 2;
                // The month age must parse as a byte: 300, for example, is out of range and yields
                // light gray.
                if (!byte.TryParse(values[0].ToString(), out nl)) {
                    return new SolidColorBrush(color);
                }
                DateTime? gainedDate = null;
                DateTime measureDate;
                MilestoneType type = MilestoneType.SittingWithoutSupport;
                try
                {
                    // Enum.Parse accepts a MilestoneType member name or a numeric string; any
                    // other parameter throws, is caught, and yields light gray.
                    type = (MilestoneType)Enum.Parse(typeof(MilestoneType), parameter.ToString());
                }
                catch 
                {
                    return new SolidColorBrush(color);
                }
                if (DateTime.TryParse(values[1].ToString(), out measureDate))
                {
                    // A missing or unparsable gained date is passed on as null rather than
                    // rejected. The dates are parsed with the current culture, not with the
                    // culture argument.
                    if (values[2] != null )
                    {
                        DateTime result;
                        if (DateTime.TryParse(values[2].ToString(), out result))
                        {
                            gainedDate = result;
                        }
                    }

                    color = MilestoneHelper.GetMeasureDateColor(type, nl, measureDate, gainedDate);
                }
            }
            return new SolidColorBrush(color);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
