/*
 * Shows the outcome of a SIM export to PC and records tracking. On arrival it picks title, tip and
 * button texts from IsTransferSuccess and SuccessCount, and enables the home and back buttons. It
 * also submits one summary label built from ResultDataManager's results. The left button opens the
 * export folder. The right button and back both return to the automatic start page, and the right
 * button also sets IsBack so the data page keeps its loaded contacts.
 */
using Core.Tracing.Enum;
using Service.Export.ExportService;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.Complete;
using Module.Extract.Model;
using Project.Enums.Control;
using Utilities;
using Utilities.AppTool;
using Utilities.TWeb;
using Utilities.Win32;

namespace Module.Extract.ViewModel.SIMCard
{
    public class SIMTransmissionCompleteViewModel : CompletedBaseViewModel
    {
        public override void OnCommandLeftButton()
        {
            //跳转到导出的文件夹位置
            ModuleParameter.SubmitAction(EventAction.Data_To_PC_SIM, TrackingLableType.Data_To_PC_SIM, new object[] { "PC", "Check" });
            // Opens the folder held in the static ExportBase.ExportPath.
            WindowsTool.OpenInFolder(ExportBase.ExportPath, "");
        }

        /// <summary>
        /// IsBack is set before navigating, so the data display page skips its reset and reload
        /// when shown again. The tracked label is Done after success and Try after failure.
        /// </summary>
        public override void OnCommandRightButton()
        {
            (ModuleParameter as ExtractModuleParameter).sIMParameter.IsBack = true;
            //统计View
            if (ModuleParameter.IsTransferSuccess)
            {
                ModuleParameter.SubmitAction(EventAction.Data_To_PC_SIM, TrackingLableType.Data_To_PC_SIM, new object[] { "PC", "Done" });
            }
            else
            {
                ModuleParameter.SubmitAction(EventAction.Data_To_PC_SIM, TrackingLableType.Data_To_PC_SIM, new object[] { "PC", "Try" });
            }
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.DS_Auto_Start);
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
            TraceDateCommit();
        }

        private void InitUI()
        {
            if (ModuleParameter.IsTransferSuccess)
            {
                base.ShowShareContent = true;
                CompleteTitle = GetResourceValue("Extract_Transfer_Complete_Title");
                // SuccessCount picks the text: 3 selects the plural tips resource formatted with
                // 3, while 1 or 0 select the singular tip resource.
                CompleteTip = string.Format(SuccessCount > 1 ? GetResourceValue("Extract_Transfer_Complete_Tips") : GetResourceValue("Extract_Transfer_Complete_Tip"), SuccessCount);
                YesConnect = GetResourceValue("SDCardRecvoer_Finished_Success_Button_CheckFile");
                NoContent = GetResourceValue("SDCardRecvoer_Finished_Success_Button_Complete");
            }
            else
            {
                // On failure the share content flag is not set here, the left button becomes a
                // retry label and NoContent keeps whatever value it had.
                CompleteTitle = GetResourceValue("Extract_Transfer_Failed_Title");
                CompleteTip = GetResourceValue("Extract_Transfer_Failed_Tip");
                YesConnect = GetResourceValue("Button_Retry");
            }
            // Both navigation buttons are enabled on either outcome.
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
        }

        private void TraceDateCommit()
        {
            //传输统计
            string traceStr = "";
            // An empty ResultList counts as Successfully, and a non-empty list with SuccessCount 0
            // is Failure. For example, 3 entries with SuccessCount 2 give Partial Success.
            if (ResultDataManager.Instance.ResultList.Count == 0)
            {
                traceStr = "Successfully";
            }
            else
            {
                if (ResultDataManager.Instance.SuccessCount == 0)
                {
                    traceStr = "Failure";
                }
                else
                {
                    if ((ResultDataManager.Instance.SuccessCount > 0) && (ResultDataManager.Instance.ResultList.Count > 0))
                    {
                        traceStr = "Partial Success";
                    }
                    else
                    {
                        traceStr = "Stop";
                    }
                }
            }
            ModuleParameter.SubmitAction(EventAction.Data_To_PC_SIM, TrackingLableType.Data_To_PC_SIM_Complete, new object[] { "PC", traceStr });
        }

        /// <summary>
        /// fb分享
        /// </summary>
        protected override void OnCommandFacebookShare()
        {
            base.OnCommandFacebookShare();
            // The base class performs the share; this adds a Share-category tracking event with an
            // SIM-specific action.
            ModuleParameter.SubmitAction(EventCategory.Share, EventAction.Data_To_PC_FB_SIM, TrackingLableType.Tran_Image_ES, new object[] { "ES" });
        }

        /// <summary>
        /// Twitter分享
        /// </summary>
        protected override void OnCommandTwitterShare()
        {
            base.OnCommandTwitterShare();
            // Same pattern as the Facebook share, with the Twitter action.
            ModuleParameter.SubmitAction(EventCategory.Share, EventAction.Data_To_PC_TT_SIM, TrackingLableType.Tran_Image_ES, new object[] { "ES" });
        }

        public override void OnGoBackEvent()
        {
            // Back skips base.OnGoBackEvent and goes straight to the start page without setting
            // IsBack.
            RequestNavigate(global::Module.Extract.Model.RegionNames.ExtractSwitchFunction, NavigationName.DS_Auto_Start);
        }
    }
}
