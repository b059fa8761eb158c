using System.Windows.Controls;

namespace Module.Extract.View
{
    /// <summary>
    /// The extract module's host: the navigation bar, the function buttons and the region the
    /// function's pages are shown in.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
