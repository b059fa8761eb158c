using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Utilities.Config;

namespace Module.Recover.ViewModel.Windows
{
    /// <summary>
    /// Asks before the selection is exported; the user may turn this question off.
    /// </summary>
    public class RecoverSwitchViewModel : DialogWindowBase
    {
        public RecoverSwitchViewModel()
        {
            CommandOk = new DelegateCommand(OnCommandOk);
        }

        public DelegateCommand CommandOk { get; }

        private bool _isNotShowAgain;
        public bool IsNotShowAgain
        {
            get { return _isNotShowAgain; }
            set { SetProperty(ref _isNotShowAgain, value); }
        }

        private void OnCommandOk()
        {
            if (IsNotShowAgain)
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Recover, CSecondNodeKey.SwitchFunctionAlertShow, true, true);
            }
            CloseDialog(true);
        }
    }
}
