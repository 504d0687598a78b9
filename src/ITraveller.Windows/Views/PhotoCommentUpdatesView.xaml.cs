/*
 * Code-behind that only loads the XAML-defined layout of the photo comment updates control.
 */
using System.Windows.Controls;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for PhotoCommentUpdatesView.xaml
    /// </summary>
    public partial class PhotoCommentUpdatesView : UserControl
    {
        public PhotoCommentUpdatesView()
        {
            InitializeComponent();
        }
    }
}
