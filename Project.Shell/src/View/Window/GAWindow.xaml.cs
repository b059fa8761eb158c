using Core.Tracing;
using CustomControls.Controls;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Utilities.ThreadInvoke;

namespace Project.Shell.View.Window
{
    /// <summary>
    /// GAWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GAWindow : System.Windows.Window
    {
        public GAWindow()
        {
            InitializeComponent();
        }

        StringBuilder sb = new StringBuilder();

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TracingUserAction.Instance.SubmitEvent += Instance_SubmitEvent;
        }

        private void Instance_SubmitEvent(string text)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                sb.Clear();
                sb.Append(text);
                sb.Append(GA.Text);
                GA.Text = sb.ToString();
            });
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            TracingUserAction.Instance.SubmitEvent -= Instance_SubmitEvent;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GA.Text = "";
        }
    }
}
