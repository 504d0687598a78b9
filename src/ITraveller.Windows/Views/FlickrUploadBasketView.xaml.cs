/*
 * Code-behind for a user control that only loads its XAML-defined layout and adds no logic of its
 * own.
 */
using System.Windows.Controls;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for FlickrUploadBasketView.xaml
    /// </summary>
    public partial class FlickrUploadBasketView : UserControl
    {
        public FlickrUploadBasketView()
        {
            InitializeComponent();
        }
    }
}
