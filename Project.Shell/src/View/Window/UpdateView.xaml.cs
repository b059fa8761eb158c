using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    public partial class UpdateView : UserControl
    {
        public UpdateView()
        {
            InitializeComponent();
        }
    }
}
