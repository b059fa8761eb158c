/*
 * Code-behind for the web ROM download page; it only loads its XAML.
 */
using Project.Enums.Control;

namespace Module.Repair.View
{
    public partial class WebDownloadAndroidRomView
    {
        public WebDownloadAndroidRomView()
        {
            InitializeComponent();
        }
    }
}
