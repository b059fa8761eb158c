using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.Shell.Utilities.UpdateConfig;
using Utilities.Config;

namespace Project.Shell.ViewModel.Window
{
    /// <summary>
    /// The "new version available" prompt: skip this version (not offered again), remind later (at
    /// the next start), or update (closes with true; the caller opens the update dialog).
    /// </summary>
    public class CheckUpdateViewModel : DialogWindowBase
    {
        private string _tips;

        public string Tips
        {
            get { return _tips; }
            set { SetProperty(ref _tips, value); }
        }

        public DelegateCommand SkipCommand { get; }

        public DelegateCommand RemindCommand { get; }

        public DelegateCommand UpdateCommand { get; }

        public CheckUpdateViewModel()
        {
            SkipCommand = new DelegateCommand(OnSkip);
            RemindCommand = new DelegateCommand(() => CloseDialog(false));
            UpdateCommand = new DelegateCommand(() => CloseDialog(true));
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            Tips = string.Format(GetResourceValue("CheckUpdate_Tips"), AutoUpdate.Instance.Version);
        }

        private void OnSkip()
        {
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.Update_SkipVersion, AutoUpdate.Instance.Version, true);
            CloseDialog(false);
        }
    }
}
