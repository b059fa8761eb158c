using System.Windows.Controls;

namespace Module.Repair.View
{
    public partial class DownloadAndroidRomCompleteView : UserControl
    {
        public DownloadAndroidRomCompleteView()
        {
            InitializeComponent();
        }
    }
}
