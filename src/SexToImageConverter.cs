/*
 * Converts a byte sex code into a 16-pixel-wide icon for WPF bindings: 2 gives the female image
 * and any other byte gives the male one.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(byte), typeof(BitmapImage))]
    public class SexToImageConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This is a direct unboxing cast, so null or a boxed value of any other type throws
            // here instead of falling back to a default.
            Byte gender = (Byte)value;
            Uri uriSource;
            if (gender == 2)
            {
                uriSource = new Uri("pack://application:,,,/Images/female.png", UriKind.Absolute); 
            }
            else
            {
                uriSource = new Uri("pack://application:,,,/Images/male.png", UriKind.Absolute); 
            }
            BitmapImage bitmapImage;
            try
            {
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // Only the width is set, so the height is scaled to keep the aspect ratio.
                bitmapImage.DecodePixelWidth = 16;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.UriSource = uriSource;
                bitmapImage.EndInit(); 
            }
            catch
            {
                // A load failure yields an empty bitmap instead of an exception, so the bound
                // image simply shows nothing.
                bitmapImage = new BitmapImage();
            }
            return bitmapImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way only.
            throw new NotImplementedException();
        }

        #endregion
    }
}
