using System.Windows.Controls;

namespace Module.Recover.View
{
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
