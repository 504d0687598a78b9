/*
 * Code-behind for a user control that does nothing beyond loading its XAML-defined layout when
 * constructed.
 */
using System.Windows.Controls;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for PhotoCommentsView.xaml
    /// </summary>
    public partial class PhotoCommentsView : UserControl
    {
        #region Constructors

        public PhotoCommentsView()
        {
            InitializeComponent();
        } 
        #endregion
    }
}
