/*
 * Code-behind for the photo search control that only loads its XAML-defined layout.
 */
using System.Windows.Controls;
using System.Windows;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for PhotoSearchView.xaml
    /// </summary>
    public partial class PhotoSearchView : UserControl
    {
        public PhotoSearchView()
        {
            InitializeComponent();
        }
    }
}
