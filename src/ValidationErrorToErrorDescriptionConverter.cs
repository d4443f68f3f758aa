/*
 * Turns a WPF validation error collection into one display string with one line per error. It
 * prefers an exception's inner message over the error content. Any value that is not such a
 * collection produces an empty string.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Controls;

namespace Cyriza.WinApp.GrowthCurve
{
    [System.Windows.Data.ValueConversion(typeof(ValidationError), typeof(string))]
    public class ValidationErrorToErrorDescriptionConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            StringBuilder sb = new StringBuilder(1024);

            System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError> errors = value as System.Collections.ObjectModel.ReadOnlyObservableCollection<ValidationError>;
    
            if (errors != null)
            {
                foreach (ValidationError error in errors)
                {
                    // When a rule threw, the inner exception's message is shown; otherwise
                    // ErrorContent is used as the text.
                    if (error.Exception == null || error.Exception.InnerException == null)
                    {
                        sb.AppendLine(error.ErrorContent.ToString());
                    }
                    else
                    {
                        sb.AppendLine(error.Exception.InnerException.Message);
                    }
                }
            }

            // Drops the line break added after the last error, e.g. "A\r\nB\r\n" becomes "A\r\nB";
            // an empty builder stays empty.
            if (sb.Length > 2)
            {
                sb.Length -= 2;
            }

            return sb.ToString();


        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
