/*
 * Code-behind for a user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for ImagePreviewView.xaml
    /// </summary>
    public partial class ImagePreviewView : UserControl
    {
        public ImagePreviewView()
        {
            InitializeComponent();
        }
    }
}
