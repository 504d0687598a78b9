/*
 * Code-behind for a window whose only behaviour beyond loading its XAML is closing itself when the
 * Cancel_Click handler runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for AuthorizeWithFlickrView.xaml
    /// </summary>
    public partial class AuthorizeWithFlickrView : Window
    {
        public AuthorizeWithFlickrView()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
