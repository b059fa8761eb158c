using System.Windows.Controls;

namespace Module.DeviceManager.View.WhatsAppManager
{
    public partial class WhatsAppManagerStepView : UserControl
    {
        public WhatsAppManagerStepView()
        {
            InitializeComponent();
        }
    }
}
