using Module.Base.ViewModel.CommonControl.Guide;
using System.Windows;
using System.Windows.Controls;

namespace Module.Base.View.Guide
{
    /// <summary>
    /// The recovery-mode guide of an EnterRecoveryViewModel page.
    /// </summary>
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
            (DataContext as EnterRecoveryViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
