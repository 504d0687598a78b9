using System.Windows.Controls;

namespace ITraveller.Windows.Views
{
    /// <summary>
    /// Interaction logic for SearchStringEntryView.xaml
    /// </summary>
    public partial class SearchStringEntryView : UserControl
    {
        /// <summary>
        /// The SearchString box and StartSearch button bind by name to view-model members.
        /// </summary>
        public SearchStringEntryView()
        {
            InitializeComponent();
        }
    }
}
