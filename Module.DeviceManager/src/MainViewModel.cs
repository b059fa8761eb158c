using Core.Tracing.Enum;
using Module.Base.ViewModel.CommonControl;
using Module.DeviceManager.Model;
using Prism.Regions;
using Project.Enums.Control;

namespace Module.DeviceManager
{
    /// <summary>
    /// Navigation-bar host for the device manager; it owns the shared WhatsAppManagerParameter that
    /// the WhatsApp manager's pages read and write.
    /// </summary>
    public class MainViewModel : NavigationBarViewModel
    {
        protected override void OnCommandLoaded()
        {
            base.OnCommandLoaded();
            AddNavigateParameter(NavigationParameter.RegionHost, ModuleParameter);
            RequestNavigate(RegionNames.DataManager_SwitchFunction, NavigationName.WhatsappManagerNotConnect);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter = new WhatsAppManagerParameter()
            {
                NavigationBarVM = this,
                TrackingEventCategory = EventCategory.WhatsApp_to_Device
            };
            IsShowHomeButton = true;
            IsHomeButtonEnabled = true;
            IsShowBackButton = false;
            TitleKey = "ModuleEntry_DataManager_Title";
        }
    }
}
