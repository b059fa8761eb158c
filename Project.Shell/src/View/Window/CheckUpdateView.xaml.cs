using System.Windows;
using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// CheckUpdateView.xaml 的交互逻辑
    /// </summary>
    public partial class CheckUpdateView : UserControl
    {
        public CheckUpdateView()
        {
            InitializeComponent();
        }
    }
}
