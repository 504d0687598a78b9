/*
 * Code-behind for the user set view; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for UserSetView.xaml
    /// </summary>
    public partial class UserSetView : UserControl
    {
        public UserSetView()
        {
            InitializeComponent();
        }
    }
}
