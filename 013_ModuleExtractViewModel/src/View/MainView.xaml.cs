using System.Windows;
using System.Windows.Controls;

namespace Module.Extract.View
{
    /// <summary>
    /// The extract module's host: the navigation bar, the function buttons and the region the
    /// function's pages are shown in.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loading the host shows the module's first page in its region.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as MainViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
