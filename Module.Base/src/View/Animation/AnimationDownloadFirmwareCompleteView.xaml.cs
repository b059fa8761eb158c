using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    public partial class AnimationDownloadFirmwareCompleteView : UserControl
    {
        public AnimationDownloadFirmwareCompleteView(bool isSuccess)
        {
            InitializeComponent();
            txtResult.Text = isSuccess ? "\u2714" : "\u2716";
        }
    }
}
