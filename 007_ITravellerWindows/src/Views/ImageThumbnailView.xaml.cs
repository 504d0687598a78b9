using System.Windows.Controls;
using System.Windows;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for ImageThumbnailView.xaml
    /// </summary>
    public partial class ImageThumbnailView : UserControl
    {
        public ImageThumbnailView()
        {
            // Loads the XAML. The Thumbnails list binds by name to the view model's Thumbnails
            // collection.
            InitializeComponent();
        }
    }
}
