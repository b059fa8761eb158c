/*
 * Entry page of the SIM card flow. Arriving re-enables the function buttons, hides the back
 * button, sets the tracking category and replaces the shared SIM parameters with a fresh object.
 * The Next command opens the connected page or the not-connected page, depending on whether any
 * Android device is present.
 */
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Extract.Model;
using Module.Extract.Model.SIM;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Service.Android.Connection;
using Project.Events.FunctionButton;

namespace Module.Extract.ViewModel.SIMCard
{
    public class SIMCardMainViewModel : GuideViewModelBase
    {
        public SIMCardMainViewModel()
        {
            CommandNext = new DelegateCommand(OnNext);
        }

        public DelegateCommand CommandNext { get; set; }

        private void OnNext()
        {
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.DS_Start);
            // The choice uses only AndroidConnect.Instance.IsHasDevice at the moment of the click;
            // no serial number is recorded here.
            if (AndroidConnect.Instance.IsHasDevice)
            {
                RequestNavigate(Extract.Model.RegionNames.ExtractSwitchFunction, NavigationName.DS_Auto_Connect);
            }
            else
            {
                // Only the not-connected branch sets IsHomeToUnConnectView on the shared
                // parameters.
                ModuleParameter.IsHomeToUnConnectView = true;
                RequestNavigate(Extract.Model.RegionNames.ExtractSwitchFunction, NavigationName.DataTransfer_IntoRescue_NotConnected);
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            //初始化一些信息
            ModuleParameter.TrackingEventCategory = Core.Tracing.Enum.EventCategory.DataRecovery;
            // The fresh SIMParameter created right after this drops any serial number, transfer
            // data and IsBack flag left from an earlier run.
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.DataRecovery_DisClaimer_Next);
            (ModuleParameter as ExtractModuleParameter).sIMParameter = new SIMParameter();
        }
    }
}
