using System.Windows.Controls;

namespace Module.Repair.View.Windows
{
    /// <summary>
    /// The notice shown before the brand picker when no phone the repair knows is connected.
    /// </summary>
    public partial class OtherDeviceRedirectRefurbishView : UserControl
    {
        public OtherDeviceRedirectRefurbishView()
        {
            InitializeComponent();
        }
    }
}
