/*
 * Maps a CommentOrgin value to the icon of the service a comment came from, loaded as a
 * BitmapImage from a resource compiled into this assembly; converting back is not supported and
 * returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using ITraveller.Domain;

namespace ITraveller.Windows
{
    public class ProviderIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CommentOrgin commentOrgin = (CommentOrgin)value;
            BitmapImage br = new BitmapImage();
            if (commentOrgin == CommentOrgin.Flickr)
            {
                br.BeginInit();
                // The relative pack URI resolves against the Icons folder inside the
                // ITraveller.Windows assembly.
                br.UriSource = new Uri("/ITraveller.Windows;component/Icons/Chrome-Flickr-64.png", UriKind.Relative);
                br.EndInit();
            }
            else if (commentOrgin == CommentOrgin.Facebook)
            {
                br.BeginInit();
                br.UriSource = new Uri("/ITraveller.Windows;component/Icons/FaceBook_64x64.png", UriKind.Relative);
                br.EndInit();
            }
            // Any other origin returns an uninitialised BitmapImage, so nothing is drawn.
            return br;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
