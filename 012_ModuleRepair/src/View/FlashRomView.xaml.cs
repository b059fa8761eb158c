using System.Windows.Controls;

namespace Module.Repair.View
{
    public partial class FlashRomView : UserControl
    {
        public FlashRomView()
        {
            InitializeComponent();
        }
    }
}
