using System.Windows.Controls;

namespace Module.Recover.View
{
    public partial class RecoverHomeView : UserControl
    {
        public RecoverHomeView()
        {
            InitializeComponent();
        }
    }
}
