using Module.Base.ViewModel.CommonControl.Guide;
using System.Windows.Controls;

namespace Module.Base.View.Guide
{
    public partial class FlashGuideView : UserControl
    {
        public FlashGuideView()
        {
            InitializeComponent();
            // The guide shows its first step once the view, and so its region, is loaded.
            Loaded += (s, e) => (DataContext as FlashGuideViewModel)?.CommandLoaded.Execute(null);
        }
    }
}
