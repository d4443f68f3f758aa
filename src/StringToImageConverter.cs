using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Cyriza.WinApp.GrowthCurve
{
    [ValueConversion(typeof(String), typeof(BitmapImage))]
    public class StringToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string garbage = (string)value;

            // check and handle garbage strings
            if (garbage == null)
            {
                // A null path gives an empty image rather than an exception, so the bound control
                // shows nothing. A value that is not a string throws on the cast above.
                return new BitmapImage();
            }
            garbage = "pack://application:,,,/" + garbage;

            Uri uri = new Uri(garbage, UriKind.Absolute);

            int decodePixelWidth = 80;
            // A failed TryParse sets the width to 0, so it is set back to 80. With no parameter,
            // the width stays 80.
            if (parameter != null && !Int32.TryParse(parameter.ToString(), out decodePixelWidth))
            {
                decodePixelWidth = 80;
            }
            BitmapImage bmpImage;
            try
            {
                // A DecodePixelWidth or DecodePixelHeight of less than 
                // the natural size of the image will result in a much 
                // smaller image, stored in memory.
                // Due to WPF internal behaviors, scaling down the image after
                // this image is loaded into memory will result in the image appearing
                // blurry and will also still take up additional memory. 
                // If you need an image of a specific size, this method is preferred.
                bmpImage = new BitmapImage();
                bmpImage.BeginInit();
                bmpImage.DecodePixelWidth = decodePixelWidth;
                // OnLoad makes the image decode during EndInit, so a missing resource throws
                // inside this try and falls back to an empty image.
                bmpImage.CacheOption = BitmapCacheOption.OnLoad; 
                bmpImage.UriSource = uri;
                bmpImage.EndInit();
            }
            catch
            {
                bmpImage = new BitmapImage();
            }

            return bmpImage;
        }

        public object ConvertBack(object value, Type targetType,
                                    object parameter, CultureInfo culture)
        {
            // The binding is one-way: a picture is never turned back into a path.
            throw new NotSupportedException();
        }
    }
}
