using System.Windows.Controls;

namespace Module.Repair.View.Windows
{
    public partial class SelectBrandView : UserControl
    {
        public SelectBrandView()
        {
            InitializeComponent();
        }
    }
}
