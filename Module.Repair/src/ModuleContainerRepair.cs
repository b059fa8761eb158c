/*
 * Registers the repair module's dialogs, navigation pages and services with the Prism container.
 * Several page names pair a shared view from Module.Base with a repair-specific view model. Both
 * services are single instances created when the types are registered. OnInitialized does nothing.
 */
using Core.Samsung.Interface;
using Core.Samsung.Service;
using Module.Base;
using Module.Repair.View;
using Project.Enums.Control;

namespace Module.Repair
{
    public class ModuleContainerRepair : ContainerBase
    {
        public override void OnInitialized(Prism.Ioc.IContainerProvider containerProvider)
        {

        }
        public override void OnRegisterTypes()
        {
            // The brand picker is a dialog window, not a navigation target, so it is registered as
            // a dialog, under the name the repair home page opens it by.
            RegisterDialog<View.Windows.SelectBrandView, ViewModel.Windows.SelectBrandViewModel>(DialogWindowName.OtherDeviceBrandSelect);
            RegisterDialog<View.Windows.OtherDeviceRedirectRefurbishView, Base.ViewModel.DialogWindow.DialogWindowBase>(DialogWindowName.OtherDeviceRedirectRefurbishWindow);
            //Main
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.Repair_MainView);
            RegisterForNavigation<View.RepairHomeView, ViewModel.RepairHomeViewModel>(NavigationName.Repair_HomeView);
            // The connect page pairs the shared recovery guide view with this module's own guide
            // view model.
            RegisterForNavigation<Base.View.Guide.RecoveryGuideView, ViewModel.Guide.RecoveryGuideViewModel>(NavigationName.Repair_ConnectView);
            RegisterForNavigation<View.RepairSystemBrandView, ViewModel.RepairSystemBrandViewModel>(NavigationName.Repair_SystemBrandView);
            RegisterForNavigation<View.Guide.AndroidConnectedView, ViewModel.Guide.AndroidConnectedViewModel>(NavigationName.Repair_AndroidConnectView);
            RegisterForNavigation<View.WebDownloadAndroidRomView, ViewModel.WebDownloadAndroidRomViewModel>(NavigationName.Repair_WebDownloadAndroidRomView);
            // TransmissionView is registered twice, with the ROM download view model here and the
            // flash view model below; the navigation name decides which view model drives it.
            RegisterForNavigation<Base.View.Transmisstion.TransmissionView, ViewModel.DownloadAndroidRomViewModel>(NavigationName.Repair_DownloadAndroidRomView);
            // CompletedView likewise backs both the download-complete page and the flash-complete
            // page, each with its own view model.
            RegisterForNavigation<Base.View.Complete.CompletedView, ViewModel.DownloadAndroidRomCompleteViewModel>(NavigationName.Repair_DownloadAndroidRomCompleteView);
            RegisterForNavigation<Base.View.Transmisstion.TransmissionView, ViewModel.FlashRomViewmodel>(NavigationName.Repair_FlashRomView);
            RegisterForNavigation<Base.View.Complete.CompletedView, ViewModel.FlashRomCompleteViewModel>(NavigationName.Repair_FlashRomCompleteView);
            // The download-mode guide is Module.Base's, before the flash.
            RegisterForNavigation<Base.View.Guide.FlashGuideView, Base.ViewModel.CommonControl.Guide.FlashGuideViewModel>(NavigationName.Repair_RepairFeatureView);

            // Registered as an instance, so every resolve of ISamsungService returns this same
            // object rather than a new one.
            RegisterInstance<ISamsungService>(new SamsungService());

            // The flash service is held the same way, one shared object for the module.
            RegisterInstance<IFlashRomService>(new FlashService());
        }

    }
}
