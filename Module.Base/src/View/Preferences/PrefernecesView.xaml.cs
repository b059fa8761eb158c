using System.Windows.Controls;

namespace Module.Base.View.Preferences
{
    public partial class PrefernecesView : UserControl
    {
        public PrefernecesView()
        {
            InitializeComponent();
        }
    }
}
