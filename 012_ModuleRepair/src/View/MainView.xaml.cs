using System.Windows;
using System.Windows.Controls;

namespace Module.Repair.View
{
    /// <summary>
    /// The repair module's host: the navigation bar over the region the repair pages are shown in.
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
