/*
 * Code-behind for a user control that does nothing beyond loading its XAML-defined layout in the
 * constructor.
 */
using System.Windows.Controls;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for ImageMetaDataView.xaml
    /// </summary>
    public partial class ImageMetaDataView : UserControl
    {
        #region Constructros
        public ImageMetaDataView()
        {
            InitializeComponent();
        } 
        #endregion
    }
}
