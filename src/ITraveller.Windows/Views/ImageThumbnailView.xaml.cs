using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using ITraveller.Domain;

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

        /// <summary>
        /// Moving the mouse with the left button down over an item drags the selected photo, which
        /// the upload baskets take on drop.
        /// </summary>
        private void Thumbnails_MouseMove(object sender, MouseEventArgs e)
        {
            var photo = Thumbnails.SelectedItem as Photo;
            if (e.LeftButton == MouseButtonState.Pressed && photo != null
                && ItemsControl.ContainerFromElement(Thumbnails, (DependencyObject)e.OriginalSource) != null)
            {
                DragDrop.DoDragDrop(Thumbnails, photo, DragDropEffects.Copy);
            }
        }
    }
}
