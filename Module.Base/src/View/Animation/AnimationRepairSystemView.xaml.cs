using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    public partial class AnimationRepairSystemView : UserControl
    {
        public AnimationRepairSystemView(int step)
        {
            InitializeComponent();
            // The step of the repair the animation stands for.
            txtStep.Text = step.ToString();
        }
    }
}
