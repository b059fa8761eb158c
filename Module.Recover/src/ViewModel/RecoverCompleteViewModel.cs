using System.Diagnostics;
using Module.Base.ViewModel.Complete;
using Prism.Regions;
using Project.Enums.Control;
using Service.Export.ExportService;

namespace Module.Recover.ViewModel
{
    /// <summary>
    /// Result page of the WhatsApp export: open the export folder (or try again), or go back to the
    /// backup's data.
    /// </summary>
    public class RecoverCompleteViewModel : CompletedBaseViewModel
    {
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            bool success = ModuleParameter.IsTransferSuccess;
            CompleteTitle = GetResourceValue(success ? "Extract_Transfer_Complete_Title" : "Extract_Transfer_Failed_Title");
            CompleteTip = string.Format(GetResourceValue(success ? "Extract_Transfer_Complete_Tips" : "Extract_Transfer_Failed_Tip"), SuccessCount);
            YesConnect = GetResourceValue(success ? "SDCardRecvoer_Finished_Success_Button_CheckFile" : "Button_Retry");
            NoContent = GetResourceValue("SDCardRecvoer_Finished_Success_Button_Complete");
            ShowNoContent = true;
        }

        public override void OnCommandLeftButton()
        {
            if (ModuleParameter.IsTransferSuccess)
            {
                Process.Start(new ProcessStartInfo(ExportBase.ExportPath) { UseShellExecute = true });
            }
            else
            {
                RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.Recover_SwitchFunction);
            }
        }

        public override void OnCommandRightButton()
        {
            OnGoBackEvent();
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.Recover_WhatsAppDataDisPlay);
        }
    }
}
