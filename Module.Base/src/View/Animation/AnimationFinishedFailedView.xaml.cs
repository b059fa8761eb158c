using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    public partial class AnimationFinishedFailedView : UserControl
    {
        public AnimationFinishedFailedView()
        {
            InitializeComponent();
        }
    }
}
