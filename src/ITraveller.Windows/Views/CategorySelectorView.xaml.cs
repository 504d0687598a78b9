/*
 * Code-behind for a dialog window whose Save and Close handlers set DialogResult to true or false,
 * which closes a window opened with ShowDialog and returns that value.
 */
using System.Windows;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for CategorySelectorView.xaml
    /// </summary>
    public partial class CategorySelectorView : Window
    {
        public CategorySelectorView()
        {
            InitializeComponent();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;            
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
