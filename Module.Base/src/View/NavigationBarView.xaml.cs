using Module.Base.ViewModel.CommonControl;
using System.Windows;
using System.Windows.Controls;

namespace Module.Base.View
{
    /// <summary>
    /// The navigation bar of a module's host view (its NavigationBarViewModel): Back, Home and the
    /// title. Loading it shows the module's first page in the host's region.
    /// </summary>
    public partial class NavigationBarView : UserControl
    {
        public NavigationBarView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as NavigationBarViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
