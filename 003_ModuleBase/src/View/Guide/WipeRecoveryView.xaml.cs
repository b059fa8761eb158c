using System.Windows.Controls;

namespace Module.Base.View.Guide
{
    public partial class WipeRecoveryView : UserControl
    {
        public WipeRecoveryView()
        {
            InitializeComponent();
        }
    }
}
