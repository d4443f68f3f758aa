/*
 * Carries one validation error: the property's name, a display name for it, the name of the rule
 * that failed, and the message. All four are plain settable strings with no checks.
 */
using System.Windows.Controls;
using System.Windows;

namespace Cyriza.WinApp.GrowthCurve
{
    public class ValidationErrArgs
    {
        private string _propertyName;
        private string _propertyFriendlyName;
        private string _ruleName;
        private string _errorDescription;

        /// <summary>
        /// The parameterless constructor leaves all four values null until they are set through the
        /// properties.
        /// </summary>
        public ValidationErrArgs() { }

        /// <summary>
        /// Arguments are stored as given, null or empty included.
        /// </summary>
        public ValidationErrArgs(string propertyName, string propertyFriendlyName, string ruleName, string errorDescription)
        {
            this._propertyName = propertyName;
            this._propertyFriendlyName = propertyFriendlyName;
            this._ruleName = ruleName;
            this._errorDescription = errorDescription;
        }

        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }

        public string PropertyFriendlyName
        {
            get { return _propertyFriendlyName; }
            set { _propertyFriendlyName = value; }
        }

        public string RuleName
        {
            get { return _ruleName; }
            set { _ruleName = value; }
        }

        public string ErrorDescription
        {
            get { return _errorDescription; }
            set { _errorDescription = value; }
        }
    }
}
