using System.Windows.Controls;

namespace Module.Base.Activity.View.FeatureDisplay
{
    public partial class SingleFeatureView : UserControl
    {
        public SingleFeatureView()
        {
            InitializeComponent();
        }
    }
}
