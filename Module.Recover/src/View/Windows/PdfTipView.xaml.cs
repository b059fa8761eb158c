using System.Windows.Controls;

namespace Module.Recover.View.Windows
{
    public partial class PdfTipView : UserControl
    {
        public PdfTipView()
        {
            InitializeComponent();
        }
    }
}
