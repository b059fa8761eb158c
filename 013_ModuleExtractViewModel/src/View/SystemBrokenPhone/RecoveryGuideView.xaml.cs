using Module.Base.ViewModel.CommonControl.Guide;
using System.Windows;

namespace Module.Extract.View.SystemBrokenPhone
{
    public partial class RecoveryGuideView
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
            (DataContext as EnterRecoveryViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
