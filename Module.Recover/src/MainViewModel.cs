using Core.Tracing.Enum;
using Module.Base.ViewModel.CommonControl;
using Module.Recover.Model;
using Prism.Regions;
using Project.Enums.Control;

namespace Module.Recover
{
    /// <summary>
    /// Navigation-bar host for the recover module; it owns the shared RecoverModuleParameter that
    /// every recover page reads and writes.
    /// </summary>
    public class MainViewModel : NavigationBarViewModel
    {
        protected override void OnCommandLoaded()
        {
            base.OnCommandLoaded();
            AddNavigateParameter(NavigationParameter.RegionHost, ModuleParameter);
            RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.Recover_Home);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter = new RecoverModuleParameter()
            {
                NavigationBarVM = this,
                TrackingEventCategory = EventCategory.DataRecovery
            };
            IsShowHomeButton = true;
            IsHomeButtonEnabled = true;
            IsShowBackButton = false;
            TitleKey = "ModuleEntry_Recover_Title";
        }
    }
}
