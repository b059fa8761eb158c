using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager
{
    public partial class WhatsAppNotConnectView : UserControl
    {
        public WhatsAppNotConnectView()
        {
            InitializeComponent();
        }
    }
}
