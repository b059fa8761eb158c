using System.Windows.Controls;

namespace Module.Base.View.Limit
{
    public partial class MainLimitView : UserControl
    {
        public MainLimitView()
        {
            InitializeComponent();
        }
    }
}
