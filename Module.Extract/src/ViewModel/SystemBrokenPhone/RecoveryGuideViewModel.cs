/*
 * Shows the recovery-mode guide for the extract flow by reusing EnterRecoveryViewModel with
 * IsExtractModule set. Arrival is tracked with the category string chosen on the home page, and
 * Next moves to the broken-content view.
 */
using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Extract.Model;
using Prism.Regions;
using Project.Enums.Control;
using Core.Tracing.Enum;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class RecoveryGuideViewModel : EnterRecoveryViewModel
    {
        public RecoveryGuideViewModel()
        {
            IsExtractModule = true;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            
            // Reads SelectedTypeString, which OnCommandNext on the home page fills in.
            ModuleParameter.SubmitAction(
                EventAction.Enter,
                TrackingLableType.ExtractProcess,
                (ModuleParameter as ExtractModuleParameter).SelectedTypeString);
        }
        public override void NextPage(OperateEnum operateEnum)
        {
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_BrokenContent);
        }
        public override string SetRecoveryGuideStep()
        {
            // Key of this guide step in the recovery flow.
            return "Extract_Broken_Content";
        }
    }
}
