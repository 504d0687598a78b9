/*
 * A WPF binding converter that passes a bound BitmapImage through unchanged. When the value is
 * null or not a BitmapImage, it substitutes a packaged file-not-found icon. Converting back is not
 * supported and always yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ITraveller.Windows
{
    public class ThumbnailVerifier : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var img = value as BitmapImage;

            if (img == null)
            {
                img = new BitmapImage();
                // The image reads its UriSource only when EndInit runs, so the source is set
                // between the two calls.
                img.BeginInit();
                img.UriSource = new Uri("/ITraveller.Windows;component/Icons/FilenotFound.png", UriKind.Relative);
                img.EndInit();
            }

            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
