using Module.Base.ViewModel.CommonControl.Guide;
using System.Windows;

namespace Module.Extract.View.SystemBrokenPhone
{
    public partial class RecoveryGuideView
    {
        /// <summary>
        /// Code-behind only loads the XAML; the behaviour lives in the view model.
        /// </summary>
        public RecoveryGuideView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The guide steps are shown once their region exists.
        /// </summary>
        private void Content_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as EnterRecoveryViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
