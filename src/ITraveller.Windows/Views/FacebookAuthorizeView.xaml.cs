/*
 * Code-behind for the Facebook authorization window; the finish button's click handler just closes
 * the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ITraveller.Windows.Views
{
    public partial class FacebookAuthorizeView : Window
    {
        public FacebookAuthorizeView()
        {
            InitializeComponent();
        }
        private void FinishAuthorization_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
