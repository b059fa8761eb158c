using Module.Base;
using Module.Base.ViewModel.DialogWindow;
using Module.Recover.View;
using Module.Recover.ViewModel;
using Project.Enums.Control;
using Service.Google;

namespace Module.Recover
{
    /// <summary>
    /// Registers the recover module's pages, dialogs and the backup reader with the container.
    /// </summary>
    public class ModuleContainerRecover : ContainerBase
    {
        public override void OnRegisterTypes()
        {
            RegisterDialog<View.Windows.RecoverSwitchView, ViewModel.Windows.RecoverSwitchViewModel>(DialogWindowName.RecoverSwitch);
            RegisterDialog<View.Windows.PdfTipView, DialogWindowBase>(DialogWindowName.PdfTip);
            RegisterForNavigation<MainView, MainViewModel>(NavigationName.Recover_MainView);
            RegisterForNavigation<RecoverHomeView, RecoverHomeViewModel>(NavigationName.Recover_Home);
            RegisterForNavigation<View.Analysis.WhatsApp.WhatsAppDataDisPlayView, ViewModel.Analysis.WhatsApp.WhatsAppDataDisPlayViewModel>(NavigationName.Recover_WhatsAppDataDisPlay);
            RegisterForNavigation<Base.View.Transmisstion.TransmissionView, RecoverTransmissionViewModel>(NavigationName.Recover_SwitchFunction);
            RegisterForNavigation<Base.View.Complete.CompletedView, RecoverCompleteViewModel>(NavigationName.Recover_Complete);

            RegisterInstance<IGoogle>(new GoogleService());
        }
    }
}
