using Module.Repair.ViewModel.Guide;
using System.Windows;
using System.Windows.Controls;

namespace Module.Repair.View.Guide
{
    public partial class RecoveryGuideView : UserControl
    {
        public RecoveryGuideView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loading the page shows the guide's steps in its content region.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as RecoveryGuideViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
