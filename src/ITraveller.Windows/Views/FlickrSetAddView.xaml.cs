/*
 * Code-behind for a window whose only logic beyond its XAML layout is a handler that closes the
 * window.
 */
using System.Windows;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for FlickrSetAddView.xaml
    /// </summary>
    public partial class FlickrSetAddView : Window
    {
        public FlickrSetAddView()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
