using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    public partial class SelectSamsungProcessView : UserControl
    {
        public SelectSamsungProcessView()
        {
            InitializeComponent();
        }
    }
}
