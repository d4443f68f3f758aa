/*
 * WPF binding rule that accepts null or empty input, so the field may be cleared. It also accepts
 * any text Byte.Parse reads as a value from 0 to 255, such as "42". Anything else, such as "256"
 * or "abc", fails with a message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    public class NullableByteValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null || value.ToString() == String.Empty)
            {
                return ValidationResult.ValidResult;
            }
            try
            {
                // Parses with the thread's current culture; the cultureInfo argument is not used.
                Byte.Parse(value.ToString());
            }
            catch
            {
                return new ValidationResult(false, "请输入 0 - 255 范围内的数值。");
            }
            return ValidationResult.ValidResult;
        }
    }
}
