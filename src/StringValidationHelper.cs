/*
 * Holds two static string checks for form input. Each check first gets an error-args object from
 * the base class, tagged with the property names and the rule name. It fills ErrorDescription only
 * when the check fails, and returns true or false.
 */
using System.Windows;
using System.Windows.Controls;
namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// “字符串”校验辅助类。
    /// </summary>
    public class StringValidationHelper : ValidationHelperBase
    {
        /// <summary>
        /// “字符串必须填写”校验。
        /// </summary>
        /// <param name="propertyName">属性名，不能为空。</param>
        /// <param name="propertyFriendlyName">属性在显示时所用的标识，不能为空或空字符串。</param>
        /// <param name="propertyValue">需要校验的值，不能为空。</param>
        /// <param name="e">若校验不通过，其 ErrorDescription 属性将返回错误描述。</param>
        /// <returns>校验通过则返回 true，否则返回 false。</returns>
        public static bool StringRequireFieldRule(string propertyName, string propertyFriendlyName, string propertyValue, out ValidationErrArgs e)
        {
            string strRuleName = "StringRequireFieldRule";
            bool validationResult = true;
            // The out argument is assigned before any test, so callers get it even on success,
            // with no description set here.
            e = ValidationHelperBase.CreateValidationErrArgs(propertyName, propertyFriendlyName, strRuleName);
            // IsNullOrEmpty treats null and "" alike, so a whitespace-only value such as " "
            // passes this rule.
            if (string.IsNullOrEmpty(propertyValue))
            {
                e.ErrorDescription = string.Format("{0} 不能为空。", propertyFriendlyName);
                validationResult = false;
            }
            return validationResult;
        }

        /// <summary>
        /// “长度限制”校验。
        /// </summary>
        /// <param name="propertyName">属性名，不能为空。</param>
        /// <param name="propertyFriendlyName">属性在显示时所用的标识，不能为空或空字符串。</param>
        /// <param name="propertyValue">需要校验的值，可以为空或空字符串。</param>
        /// <param name="minLength">字符串最小长度限制（包含该临界值）。</param>
        /// <param name="maxLength">字符串最大长度限制（包含该临界值）。</param>
        /// <param name="allowNullOrEmpty">是否允许为空或空字符串。</param>
        /// <param name="e">若校验不通过，其 ErrorDescription 属性将返回错误描述。</param>
        /// <returns>校验通过则返回 true，否则返回 false。</returns>
        public static bool StringLengthRule(string propertyName, string propertyFriendlyName, string propertyValue, int minLength, int maxLength, bool allowNullOrEmpty, out ValidationErrArgs e)
        {
            string strRuleName = "StringLengthRule";
            bool validationResult = true;
            e = ValidationHelperBase.CreateValidationErrArgs(propertyName, propertyFriendlyName, strRuleName);
            // An allowed empty value passes before any length test, even when minLength is above
            // zero.
            if (allowNullOrEmpty && string.IsNullOrEmpty(propertyValue))
            {
                return validationResult;
            }

            // This is reached only when empty values are not allowed. Returning here keeps Length
            // from being read on null.
            if (string.IsNullOrEmpty(propertyValue))
            {
                e.ErrorDescription = string.Format("{0} 不能为空。", propertyFriendlyName);
                validationResult = false;

                return validationResult;
            }

            // Length counts UTF-16 code units, not displayed characters.
            int intLength = propertyValue.Length;

            // Both bounds are inclusive: with minLength 2 and maxLength 5, lengths 2 through 5
            // pass and a length of 1 fails here.
            if (intLength < minLength)
            {
                e.ErrorDescription = string.Format("{0} 的长度不能小于 {1}。", propertyFriendlyName, minLength);
                validationResult = false;
            }

            // This test also runs after a minimum failure, so if both fail, this message replaces
            // the earlier one.
            if (intLength > maxLength)
            {
                e.ErrorDescription = string.Format("{0} 的长度不能大于 {1}。", propertyFriendlyName, maxLength);
                validationResult = false;
            }

            return validationResult;
        }


    }
}
