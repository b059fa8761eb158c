using System.Windows;
using System.Windows.Controls;
using Module.Base.ViewModel.CommonControl;

namespace Module.Recover.View
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ((NavigationBarViewModel)DataContext).CommandLoaded.Execute(null);
        }
    }
}
