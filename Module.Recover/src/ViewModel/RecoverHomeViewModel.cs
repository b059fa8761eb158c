using Microsoft.Win32;
using Module.Base.ViewModel.Module;
using Module.Recover.Model;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;

namespace Module.Recover.ViewModel
{
    /// <summary>
    /// The recover module's first page: asks for the folder of a WhatsApp backup and opens it.
    /// </summary>
    public class RecoverHomeViewModel : ModuleBase
    {
        public RecoverHomeViewModel()
        {
            CommandOpenBackup = new DelegateCommand(OnCommandOpenBackup);
        }

        public DelegateCommand CommandOpenBackup { get; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
        }

        private void OnCommandOpenBackup()
        {
            OpenFolderDialog dialog = new OpenFolderDialog();
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            WhatsAppRecoveryParameter parameter = ((RecoverModuleParameter)ModuleParameter).whatsAppRecoveryParameter;
            parameter.BackupPath = dialog.FolderName;
            parameter.IsNeedReadData = true;
            RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.Recover_WhatsAppDataDisPlay);
        }
    }
}
