using System.Windows.Controls;

namespace Module.Base.View.Transmisstion
{
    /// <summary>
    /// The progress page of a TransmissionBaseViewModel (downloads, flashes, exports).
    /// </summary>
    public partial class TransmissionView : UserControl
    {
        public TransmissionView()
        {
            InitializeComponent();
        }
    }
}
