using System.Windows.Controls;

namespace Module.Base.Activity.View.FeatureDisplay
{
    public partial class AllFeatureView : UserControl
    {
        public AllFeatureView()
        {
            InitializeComponent();
        }
    }
}
