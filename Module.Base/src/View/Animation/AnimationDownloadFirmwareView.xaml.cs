using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    public partial class AnimationDownloadFirmwareView : UserControl
    {
        public AnimationDownloadFirmwareView()
        {
            InitializeComponent();
        }
    }
}
