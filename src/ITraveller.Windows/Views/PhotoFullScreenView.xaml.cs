/*
 * Code-behind for a full-screen photo window whose only behaviour beyond its XAML is closing
 * itself when Escape is released.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for PhotoFullScreenView.xaml
    /// </summary>
    public partial class PhotoFullScreenView : System.Windows.Window
    {
        public PhotoFullScreenView()
        {
            InitializeComponent();
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // Every key other than Escape is ignored, so the window stays open.
            if (e.Key == Key.Escape)
                Close();
        }   
    }
}
