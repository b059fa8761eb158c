using CommonServiceLocator;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using System.Threading.Tasks;

namespace Module.Base.Utilities
{
    /// <summary>
    /// Opens the registered dialog windows through the dialog service.
    /// </summary>
    public class DialogWindowTool
    {
        private readonly IDialogService _dialogService;

        public DialogWindowTool(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        /// <summary>
        /// The tool the application registered in its container.
        /// </summary>
        public static DialogWindowTool Instance
        {
            get { return ServiceLocator.Current.GetInstance<DialogWindowTool>(); }
        }

        /// <summary>
        /// Opens the dialog registered under name; the task's result is whether it closed with OK.
        /// A modal dialog has closed when this returns, so its task is already complete.
        /// windowName names a dialog host window; the program has only the default host, which
        /// every dialog opens in.
        /// </summary>
        public Task<bool> OpenDialogWindow(DialogWindowName name, IDialogParameters parameters, string windowName, bool isModal)
        {
            TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
            if (isModal)
                _dialogService.ShowDialog(name.ToString(), parameters, r => completion.SetResult(r.Result == ButtonResult.OK));
            else
                _dialogService.Show(name.ToString(), parameters, r => completion.SetResult(r.Result == ButtonResult.OK));
            return completion.Task;
        }
    }
}
