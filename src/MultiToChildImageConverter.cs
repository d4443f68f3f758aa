/*
 * Picks a child's avatar from a sex value and a photo file name and returns it as a bitmap decoded
 * to a given width. A named photo is used only if the file exists in an Images folder beside the
 * running assembly. Otherwise a packaged image is chosen: the female one for sex 2 and the male
 * one for any other value.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.IO;
using System.Reflection;

namespace Cyriza.WinApp.GrowthCurve
{
    /// <summary>
    /// 多值转换器：
    /// 根据性别选择孩子头像
    /// converter parameter: 宽度
    /// binding params:      性别, 孩子照片名
    /// </summary>
    [ValueConversion(typeof(object), typeof(BitmapImage))]
    public class MultiToChildImageConverter : IMultiValueConverter
    {
        /// <param name="values">[0] 性别；[1] 孩子照片名</param>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string dirName = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string baseDir = dirName;

            Uri imageUri = null;
            string uriText;
            if (values.Length == 2)
            {
                //性别值，默认为1，代表男性
                byte sex = 1;
                // A missing or unparsable sex counts as 1, so for example "abc" or null falls back
                // to the male image.
                if (values[0] == null || !byte.TryParse(values[0].ToString(), out sex))
                {
                    sex = 1;
                }
                
                //头像名
                if (values[1] != null)
                {
                    uriText = values[1].ToString();
                    if (!string.IsNullOrEmpty(uriText))
                    {
                        uriText = baseDir + "/" + "Images" + "/" + uriText;
                        if (File.Exists(uriText))
                        {
                            imageUri = new Uri(uriText, UriKind.Absolute);
                        }
                    }
                }

                if (imageUri == null)
                {
                    //选择系统自带头像
                    if (sex == 2)
                    {
                        uriText = "Images/child_female.png";
                    }
                    else
                    {
                        uriText = "Images/child_male.png";
                    }

                    uriText = "pack://application:,,," + "/" + uriText;
                    imageUri = new Uri(uriText, UriKind.Absolute);
                }
            }

            //头像宽度值，默认为80像素宽度
            int imageWidth = 80;
            // The converter parameter sets the decode width; when it is absent or not a number,
            // the width stays 80.
            if (parameter != null)
            {
                if (!int.TryParse(parameter.ToString(), out imageWidth))
                {
                    imageWidth = 80;
                }
            }

            BitmapImage bitImage;        
            try
            {
                bitImage = new BitmapImage();
                bitImage.BeginInit();
                bitImage.DecodePixelWidth = imageWidth;
                // OnLoad reads the whole image at EndInit, so the file is not held open after
                // conversion.
                bitImage.CacheOption = BitmapCacheOption.OnLoad;
                bitImage.UriSource = imageUri;
                bitImage.EndInit();
            }
            catch
            {
                // If decoding fails, including when the values count was not two and no URI was
                // built, an empty bitmap is returned instead of an exception.
                bitImage = new BitmapImage();
            }

            return bitImage;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
