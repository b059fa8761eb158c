using System.Windows.Controls;

namespace Module.Recover.View.Windows
{
    public partial class RecoverSwitchView : UserControl
    {
        public RecoverSwitchView()
        {
            InitializeComponent();
        }
    }
}
