/*
 * Code-behind for a window whose only behaviour beyond loading its XAML is closing itself when the
 * EndAuthorization_Click handler runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for FlickrAuthorizeView.xaml
    /// </summary>
    public partial class FlickrAuthorizeView : Window
    {
        public FlickrAuthorizeView()
        {
            InitializeComponent();
        }

        private void EndAuthorization_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        
    }
}
