/*
 * Code-behind for the main window: besides loading its XAML, collapsing an expander resets two
 * grid columns to size to their content.
 */
using System.Windows;
using System.Windows.Controls;



namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView : Window
    {
        public ShellView()
        {
            InitializeComponent();
        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            // Auto lets each column shrink to its content once the expander's content is hidden.
            Col1.Width = GridLength.Auto;
            Col4.Width = GridLength.Auto;
        }


    }

}
