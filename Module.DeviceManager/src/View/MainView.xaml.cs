using System.Windows.Controls;

namespace Module.DeviceManager.View
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
