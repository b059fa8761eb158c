using Module.Base;
using Module.Base.View.Complete;
using Module.Base.View.Guide;
using Module.Base.View.Transmisstion;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Extract.Service;
using Module.Extract.View;
using Module.Extract.View.SIMCard;
using Module.Extract.View.SystemBrokenPhone;
using Module.Extract.ViewModel.SIMCard;
using Module.Extract.ViewModel.SystemBrokenPhone;
using Project.Enums.Control;

namespace Module.Extract
{
    /// <summary>
    /// Registers the extract module's pages, each under the names its flows request, and the SIM
    /// contacts service.
    /// </summary>
    public class ModuleContainerExtract : ContainerBase
    {
        public override void OnRegisterTypes()
        {
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.Extract_MainView);
            // SIM card contacts to the PC
            RegisterForNavigation<SIMCardMainView, SIMCardMainViewModel>(NavigationName.DisLaunchDevice_Connect_WithOutData);
            RegisterForNavigation<AndroidNotConnectView, AndroidNotConnectViewModel>(NavigationName.DataTransfer_IntoRescue_NotConnected);
            RegisterForNavigation<AndroidConnectedView, AndroidConnectedViewModel>(NavigationName.DS_Auto_Connect);
            RegisterForNavigation<SIMDataDisplayedView, SIMDataDisplayedViewModel>(NavigationName.DS_Auto_Start);
            RegisterForNavigation<TransmissionView, SIMTransmissionViewModel>(NavigationName.DS_LaunchDevice_AutoTransferring);
            RegisterForNavigation<CompletedView, SIMTransmissionCompleteViewModel>(NavigationName.Complete_Page);
            // Data from a broken phone: its front page is also where the flash result goes back to.
            RegisterForNavigation<PhoneBreakHomeView, PhoneBreakHomeViewModel>(NavigationName.Extract_FrontPage);
            RegisterForNavigation<PhoneBreakHomeView, PhoneBreakHomeViewModel>(NavigationName.SystemBrokenPhoneView);
            RegisterForNavigation<PDAMatchCompletedView, PDAMatchCompletedViewModel>(NavigationName.ExtractBrokenSelection);
            // The recovery-mode guide shows the firmware code the next page asks for.
            RegisterForNavigation<RecoveryGuideView, RecoveryGuideViewModel>(NavigationName.Extract_InputSamCode);
            RegisterForNavigation<RecoveryGuideView, RecoveryGuideViewModel>(NavigationName.Extract_IntoRecoveryGuide);
            RegisterForNavigation<RepairSystemBrandView, RepairSystemBrandViewModel>(NavigationName.Extract_BrokenContent);
            RegisterForNavigation<ModeSelectView, ModeSelectViewModel>(NavigationName.Extract_ModeSelect);
            RegisterForNavigation<TransmissionView, DownloadAndroidRomViewModel>(NavigationName.DownloadAndroidRom);
            RegisterForNavigation<ReinstallRomPathConfirmView, ReinstallRomPathConfirmViewModel>(NavigationName.ReinstallRomPathConfirm);
            // The download-mode guide leads to the flash.
            RegisterForNavigation<FlashGuideView, FlashGuideViewModel>(NavigationName.Extract_GuidePage);
            RegisterForNavigation<TransmissionView, FlashRomViewmodel>(NavigationName.Extract_IntoDownloadMode_tips);
            RegisterForNavigation<CompletedView, FlashRomCompleteViewModel>(NavigationName.FlashRomComplete);

            // The Samsung services the broken-phone pages take are the ones the repair module registers.
            RegisterInstance<ISIMDataService>(new SIMDataService());
        }
    }
}
