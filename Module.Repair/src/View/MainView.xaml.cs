using System.Windows.Controls;

namespace Module.Repair.View
{
    /// <summary>
    /// The repair module's host: the navigation bar over the region the repair pages are shown in.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
