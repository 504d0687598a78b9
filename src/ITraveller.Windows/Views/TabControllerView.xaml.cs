using System.Windows.Controls;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for TabControllerView.xaml
    /// </summary>
    public partial class TabControllerView : UserControl
    {
        public TabControllerView()
        {
            // Loads the XAML. Caliburn.Micro binds the control named Items by name convention.
            InitializeComponent();
        }
    }
}
