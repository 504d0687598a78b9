/*
 * Code-behind for the Facebook upload basket view; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for FacebookUploadBasketView.xaml
    /// </summary>
    public partial class FacebookUploadBasketView : UserControl
    {
        public FacebookUploadBasketView()
        {
            InitializeComponent();
        }
    }
}
