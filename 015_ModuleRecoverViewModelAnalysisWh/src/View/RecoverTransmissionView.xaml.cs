using System.Windows.Controls;

namespace Module.Recover.View
{
    public partial class RecoverTransmissionView : UserControl
    {
        public RecoverTransmissionView()
        {
            InitializeComponent();
        }
    }
}
