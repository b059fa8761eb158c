using Core.Tracing;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Project.Shell.View
{
    /// <summary>
    /// GoogleTest.xaml 的交互逻辑
    /// </summary>
    public partial class GoogleTest : System.Windows.Window
    {
        public GoogleTest()
        {
            InitializeComponent();
            TracingUserAction.Instance.TestAction += (s) =>
            {
                Dispatcher.Invoke((Action)(() =>
                {
                    GoogleGA.Text += "\r\n\r\n===========" + DateTime.Now.ToString() + "===========\r\n";
                    GoogleGA.Text += s.Replace("&", "\r\n&");
                    GoogleGA.ScrollToEnd();
                }));
            };
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            GoogleGA.Text = "";
        }
    }
}
