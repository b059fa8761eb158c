using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    public partial class AnimationFinishedSuccessView : UserControl
    {
        public AnimationFinishedSuccessView()
        {
            InitializeComponent();
        }
    }
}
