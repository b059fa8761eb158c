using Module.Base;
using Module.Base.ViewModel.Module;
using Module.DeviceManager.View;
using Module.DeviceManager.View.WhatsAppManager;
using Module.DeviceManager.ViewModel.WhatsAppManager;
using Project.Enums.Control;

namespace Module.DeviceManager
{
    /// <summary>
    /// Registers the device manager's pages with the container.
    /// </summary>
    public class ModuleContainerDeviceManager : ContainerBase
    {
        public override void OnRegisterTypes()
        {
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.DataManager_MainView);
            RegisterForNavigation<WhatsAppNotConnectView, WhatsAppNotConnectViewModel>(NavigationName.WhatsappManagerNotConnect);
            // The steps before and after the two-phone check are not part of this program: a plain
            // page stands for each, and its back button returns to the page shown before.
            RegisterForNavigation<WhatsAppManagerStepView, ModuleBase>(NavigationName.SelectQuality);
            RegisterForNavigation<WhatsAppManagerStepView, ModuleBase>(NavigationName.WhatsappManagerHasData);
        }
    }
}
