using Module.Base.ViewModel.CommonControl.Guide;
using System.Windows;
using System.Windows.Controls;

namespace Module.Repair.View.Guide
{
    /// <summary>
    /// The download-mode guide (the view of Module.Base's FlashGuideViewModel).
    /// </summary>
    public partial class FlashGuideView : UserControl
    {
        public FlashGuideView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loading the page shows the guide's steps in its content region.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as FlashGuideViewModel)?.CommandLoaded.Execute();
        }
    }
}
