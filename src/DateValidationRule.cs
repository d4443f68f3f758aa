/*
 * WPF validation rule that accepts a bound value when its text parses as a DateTime, and otherwise
 * returns an invalid result with a date format hint.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 自定义日期格式校验规则类。用于校验DatePicker控件输入的日期格式
    /// </summary>
    public class DateValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // Only a FormatException becomes an invalid result, and the parsed date is
                // discarded.
                DateTime.Parse(value.ToString());
            }
            catch (FormatException)
            {
                return new ValidationResult(false, "日期格式不正确。参考格式：2008-10-10");
            }

            return ValidationResult.ValidResult;
        }
    }
}
