using System.Windows.Controls;

namespace Module.Recover.View
{
    public partial class RecoverCompleteView : UserControl
    {
        public RecoverCompleteView()
        {
            InitializeComponent();
        }
    }
}
