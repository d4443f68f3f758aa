/*
 * Gives validation helpers a shared factory that packs a property name, its display name and a
 * rule name into a new ValidationErrArgs.
 */
using System.Windows;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
	public abstract class ValidationHelperBase
	{
		protected static ValidationErrArgs CreateValidationErrArgs(string propertyName,string propertyFriendlyName,string ruleName)
		{
			ValidationErrArgs e = new ValidationErrArgs();

			e = new ValidationErrArgs();
			e.PropertyName = propertyName;
			e.PropertyFriendlyName = propertyFriendlyName;
			e.RuleName = ruleName;

			return e;
		}
	}
}
