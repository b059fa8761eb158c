using Prism.Ioc;
using System.Windows;

namespace Module.Repair
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
    }
}
