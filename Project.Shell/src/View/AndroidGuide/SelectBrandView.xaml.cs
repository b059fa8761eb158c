using System.Windows.Controls;

namespace Project.Shell.View.AndroidGuide
{
    public partial class SelectBrandView : UserControl
    {
        public SelectBrandView()
        {
            InitializeComponent();
        }
    }
}
