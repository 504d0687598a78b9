/*
 * Turns raw image bytes from a binding source into a frozen BitmapImage for WPF display;
 * converting back is not supported and returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.IO;
namespace ITraveller.Windows
{
    public class ByteToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage image = new BitmapImage();
            // A null source gives an empty BitmapImage rather than null.
            if (value != null)
            {
                image = ConvertByteArrayToBitMapImage(value as byte[]);
            }

            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        public BitmapImage ConvertByteArrayToBitMapImage(byte[] imageByteArray)
        {
            BitmapImage image = new BitmapImage();
            using (MemoryStream ms = new MemoryStream(imageByteArray))
            {
                ms.Position = 0;
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the image still works after
                // the using block disposes the stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                // Freezing makes the image read-only and usable from threads other than the one
                // that created it.
                image.Freeze();
            }
            return image;
        }
    }
}
