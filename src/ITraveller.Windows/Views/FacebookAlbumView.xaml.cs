using System.Windows.Controls;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for FacebookAlbumView.xaml
    /// </summary>
    public partial class FacebookAlbumView : UserControl
    {
        /// <summary>
        /// Caliburn binds controls by name: FacebookAlbums to the list and Synchronize to the
        /// method.
        /// </summary>
        public FacebookAlbumView()
        {
            InitializeComponent();
        }
    }
}
