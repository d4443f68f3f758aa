/*
 * Computes a BMI string for a multi-binding from weight, length or height, a preterm indicator, a
 * measurement flag, the birthday and the measurement day. Any missing input, failed parse or
 * preterm child yields "NA". Otherwise WhoHelper corrects the length or height for the age in
 * days, takes the BMI, and the result is formatted with the converter parameter.
 */
using System;
using System.Windows.Data;

namespace Cyriza.WinApp.GrowthCurve
{
    public class WeightHeightToBMIConverter : IMultiValueConverter
    {
        #region IMultiValueConverter 成员

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "NA";
            // A parameter that is not a string throws here; a missing one gives null, which falls
            // back to plain ToString below.
            string format = (string)parameter;
            //values[0]：体重，values[1]：身高，values[2]：IsPretermInfant(true:早产，false非早产)，values[3]：minFlag，values[4]:Birthday，values[5]:Day
            if (values.Length == 6&&values[0]!=null&&values[1]!=null&&values[2]!=null&&values[3]!=null&&values[4]!=null&&values[5]!=null)
            {
                double weight, lengthOrHeight;
                DateTime birthday, day;
                int days;
                double bmi;
                bool isPretermInfant = true;
                bool parseSuccess = true;
                // A byte 2 means not preterm and any other byte means preterm; a bool is used
                // directly; any other type keeps the default true, which returns "NA".
                if (values[2].GetType() == typeof(byte))
                {
                    if ((byte)values[2] == 2)
                    {
                        isPretermInfant = false;
                    }
                }
                else if (values[2].GetType() == typeof(bool))
                {
                    isPretermInfant = (bool)values[2];
                }
                if (isPretermInfant)
                {
                    return result;
                }
                // The flag uses the same mapping: a byte 2 or a bool false passes 2 to WhoHelper,
                // and anything else passes 1.
                if (values[3].GetType() == typeof(byte))
                {
                    if ((byte)values[3] == 2)
                    {
                        parseSuccess = false;
                    }
                }
                else if (values[3].GetType() == typeof(bool))
                {
                    parseSuccess = (bool)values[3];
                }

                //Birthday
                if (!DateTime.TryParse(values[4].ToString(), out birthday))
                {
                    // Dates are parsed from their ToString text, so they work as either DateTime
                    // values or date strings in the current culture.
                    return result;
                }
                if (birthday == DateTime.MinValue)
                {
                    return result;
                }
                //Day
                if (!DateTime.TryParse(values[5].ToString(), out day))
                {
                    return result;
                }
                if (day == DateTime.MinValue)
                {
                    return result;
                }
                // This counts whole days between the two dates and is negative when the
                // measurement day comes before the birthday; a day 30 days after the birthday
                // gives 30.
                days = (day - birthday).Days;

                // Weight and length are also parsed from their text, so a boxed double and a
                // numeric string both work, using the current culture.
                if (!double.TryParse(values[0].ToString(), out weight))
                {
                    return result;
                }

                if (!double.TryParse(values[1].ToString(), out lengthOrHeight))
                {
                    return result;
                }
                lengthOrHeight = WhoHelper.GetCorrectLengthOrHeight(lengthOrHeight, parseSuccess ? (byte)1 : (byte)2, days);
                bmi = WhoHelper.CalculateBMI(weight, lengthOrHeight);
                // A BMI of 0 is treated as no result and leaves "NA".
                if (bmi != 0)
                {
                    if (!string.IsNullOrEmpty(format))
                    {
                        // For example, the format "0.0" turns a BMI of 15.678 into "15.7".
                        result = bmi.ToString(format);
                    }
                    else
                    {
                        result = bmi.ToString();
                    }
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way only.
            throw new NotImplementedException();
        }

        #endregion
    }
}
