/*
 * Runs the SIM data export to PC and reports its progress. On arrival it starts the export on a
 * named worker thread. StartTransfer builds ExportToPCService from the current device's serial
 * number and the TransferData prepared by the data page, subscribes to its events and starts it.
 * Item names and progress update bound properties. The finish event stores the outcome in
 * IsTransferSuccess and opens the complete page, and Stop asks the exporter to skip after a yes/no
 * confirmation.
 */
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Transmisstion;
using Module.Extract.Model;
using Prism.Regions;
using Service.Export.ExportService;
using Service.Export.ExportService.Android;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Utilities.ThreadInvoke;
using Utilities.ThreadOperation;

namespace Module.Extract.ViewModel.SIMCard
{
    public class SIMTransmissionViewModel : TransmissionBaseViewModel
    {
        public SIMTransmissionViewModel()
        {
            // 是否显示停止按钮
            IsShowStopButton = true;
            TransmissionTitle = GetResourceValue("Extract_Transfer_Title");
            TransmissionTip = GetResourceValue("Extract_Transfer_Tip");
        }

        private ExtractModuleParameter _extractParameter;
        private ExportBase _export;

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            _extractParameter = ModuleParameter as ExtractModuleParameter;
            FunctionInvoke.InvokeByThread(() =>
            {
                StartTransfer();
            },"Extract_SIM_Data");
        }

        /// <summary>
        /// Needs _extractParameter and its _currentDevice to be set, which OnNavigatedTo and the
        /// data page do; each call creates and subscribes a new exporter.
        /// </summary>
        public override void StartTransfer()
        {
            _export = new ExportToPCService(_extractParameter._currentDevice.SerialNumber, _extractParameter.sIMParameter.TransferData);
            _export.ExportItemNameEvent += _export_ExportItemNameEvent;
            _export.ExportProgressChangedEvent += _export_ExportProgressChangedEvent;
            _export.ExportFinishedEvent += _export_ExportFinishedEvent;
            _export.StartExport();
        }

        private void _export_ExportItemNameEvent(string itemName)
        {
            // Each item name reported by the exporter replaces the tip text set in the
            // constructor.
            TransmissionTip = itemName;
        }

        private void _export_ExportProgressChangedEvent(double progress)
        {
            TransmissionProgress = progress;
        }

        private void _export_ExportFinishedEvent(bool isSuccess)
        {
            // The complete page reads IsTransferSuccess to choose its texts and tracking label.
            ModuleParameter.IsTransferSuccess = isSuccess;
            AddNavigateParameter(NavigationParameter.SimpleExportItemsInfoKey, ModuleParameter);
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Complete_Page);
        }

        /// <summary>
        /// _export is null until StartTransfer runs, so Stop before then does nothing. The
        /// confirmation is passed to SkipThread as a callback returning the user's choice.
        /// </summary>
        public override void OnCommandStop()
        {
            //跳过线程
            _export?.SkipThread(() =>
            {
                return OpenConfirmationWindow(GetResourceValue("PromptWindow_Tranfering_Stop"), ConfirmWindowButtonType.YesNo);
            });
        }
    }
}
