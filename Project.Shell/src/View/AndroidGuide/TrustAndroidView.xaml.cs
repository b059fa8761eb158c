using System.Windows.Controls;

namespace Project.Shell.View.AndroidGuide
{
    public partial class TrustAndroidView : UserControl
    {
        public TrustAndroidView()
        {
            InitializeComponent();
        }
    }
}
