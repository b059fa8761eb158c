using System.Windows.Controls;

namespace Module.Base.View.Guide
{
    public partial class StepGuideView : UserControl
    {
        public StepGuideView()
        {
            InitializeComponent();
        }
    }
}
