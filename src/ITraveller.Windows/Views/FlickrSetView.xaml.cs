/*
 * Code-behind for the Flickr set control; it only initializes its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ITraveller.Windows.Views
{
    public partial class FlickrSetView : UserControl
    {
        public FlickrSetView()
        {
            InitializeComponent();
        }
    }
}
