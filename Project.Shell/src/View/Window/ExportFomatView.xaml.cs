using System.Windows;
using System.Windows.Controls;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// ExportFomatView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportFomatView : UserControl
    {
        public ExportFomatView()
        {
            InitializeComponent();
        }
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as ComboBox).IsDropDownOpen = true;
            (sender as ComboBox).IsDropDownOpen = false;
        }

    }
}
