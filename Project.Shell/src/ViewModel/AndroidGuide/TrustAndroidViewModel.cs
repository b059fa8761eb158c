using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;

namespace Project.Shell.ViewModel.AndroidGuide
{
    public class TrustAndroidViewModel : DialogWindowBase
    {
        public TrustAndroidViewModel() : base()
        {
            ContinueCommand = new DelegateCommand(OnContinue);
            CancelCommand = new DelegateCommand(OnCancel);
        }

        private void OnContinue()
        {
            CloseDialog(true);
        }
        private void OnCancel()
        {
            CloseDialog(false);
        }

        public DelegateCommand ContinueCommand { get; }
        public DelegateCommand CancelCommand { get; }

    }
}
