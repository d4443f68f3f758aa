/*
 * WPF value converters and a description attribute for the growth curve UI. DaysToLohNameConverter
 * picks a length or height label from an age in days. ByteToBooleanConverter maps a byte field to
 * a check state for one option value. LocalizableDescriptionAttribute treats its description text
 * as a resource key and looks it up once, on first read.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Globalization;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 按大于等于 0 且小于或等于 730 天转换身高/身长
    /// </summary>
    [ValueConversion(typeof(int), typeof(object))]
    public class DaysToLohNameConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int days;
            // A parameter that is not an integer falls back to 1, the plain-label case, and any
            // other integer selects the for-weight labels. For example value 800 with parameter
            // "2" gives 身高别体重, and value 300 with parameter "x" gives 身长.
            if (!int.TryParse(parameter.ToString(), out days))
                days = 1;

            int cDays;
            // Negative or non-integer ages fall to the combined length/height label, while 730
            // itself still counts as length.
            if (int.TryParse(value.ToString(), out cDays) && cDays >= 0)
            {
                if (cDays > 730)
                {
                    if (days != 1)
                        return "身高别体重";
                    else
                        return "身高";
                }
                else
                {
                    if (days != 1)
                        return "身长别体重";
                    else
                        return "身长";
                }
            }
            else
            {
                if (days != 1)
                    return "身长/身高别体重";
                else
                    return "身长/身高";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 将指定值转换为布尔值：与参数相等则为 true，否则为 false。
    /// </summary>
    [ValueConversion(typeof(byte), typeof(Boolean))]
    public class ByteToBooleanConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte p = byte.Parse(parameter.ToString());
            // value must be a boxed byte; an int or null raises here.
            byte v = (byte)value;
            if (v == p) return true;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte p = byte.Parse(parameter.ToString());
            Boolean v = (Boolean)value;
            if (v)
                return p;
            else
                return p == 1 ? (byte)2 : (byte)1;
        }
    }

    /// <summary>
    /// 从资源中读取本地化描述文本的描述特性
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private System.Type _resourceType;
        private bool _isLocalized;

        public LocalizableDescriptionAttribute(string description, System.Type resourceType)
            : base(description)
        {
            _resourceType = resourceType;
        }

        public override string Description
        {
            get
            {
                if (!_isLocalized)
                {
                    // The flag is set before the lookup, so the lookup happens at most once, and
                    // if it throws, later reads return the unlocalized key.
                    _isLocalized = true;
                    // Passing typeof(string) as the resource type opts out, and the text given to
                    // the constructor is returned unchanged.
                    if (_resourceType != typeof(string))
                    {
                        // Both properties are read statically through reflection, public or not. A
                        // null Culture makes ResourceManager use the current UI culture, and a key
                        // missing from the resources leaves the description null.
                        ResourceManager resMan = _resourceType.InvokeMember("ResourceManager",
                            BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.Public, null, null, new object[0]) as ResourceManager;
                        CultureInfo culture = _resourceType.InvokeMember("Culture",
                            BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.GetProperty | BindingFlags.Public, null, null, new object[0]) as CultureInfo;
                        if (resMan != null)
                            DescriptionValue = resMan.GetString(DescriptionValue, culture);
                    }
                }
                return DescriptionValue;
            }
        }
    }
}
