using System.Windows;
using System.Windows.Input;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
namespace Project.Shell.ViewModel.Window
{
    public class SelectSamsungProcessViewModel : DialogWindowBase
    {
        public ICommand CommandClick { get; set; }
        public SelectSamsungProcessViewModel()
        {
            CommandClick = new DelegateCommand<object>(OnClick);
        }

        private void OnClick(object parameter)
        {
            base.CloseDialog(true, parameter.ToString() == "true");
        }
    }
}
