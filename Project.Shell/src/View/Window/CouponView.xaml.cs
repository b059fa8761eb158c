using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    public partial class CouponView : UserControl
    {
        public CouponView()
        {
            InitializeComponent();
        }
    }
}
