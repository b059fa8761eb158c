using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    public partial class SwitchLanguageView : UserControl
    {
        public SwitchLanguageView()
        {
            InitializeComponent();
        }
    }
}
