/*
 * Drives the screen where a source and a target device are chosen before a WhatsApp backup or
 * transfer. It reads the function type from the module parameter to pick the title and button
 * resource keys. On Next it copies the chosen devices and serial numbers into the shared parameter
 * and checks that WhatsApp is installed. For iPhone sources it also checks backup encryption and
 * the target install, then navigates to the WhatsappManagerHasData view. OnNavigatedTo must run
 * before OnNext, because it sets Parameter, and IsLoading blocks repeated Next clicks while the
 * background checks run.
 */
using System;
using System.Threading.Tasks;
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.DeviceManager.Model;
using Prism.Mvvm;
using Prism.Regions;
using Project.Enums;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Service.Apple;
using Utilities.ThreadInvoke;

namespace Module.DeviceManager.ViewModel.WhatsAppManager
{
    public class WhatsAppNotConnectViewModel : DoubleDeviceNotConnectViewModel
    {
        /// <summary>
        /// Same reference as ModuleParameter, cast once in OnNavigatedTo, so the device choices
        /// written in OnNext land on the module parameter itself.
        /// </summary>
        private WhatsAppManagerParameter Parameter;

        /// <summary>
        /// True while the background checks in GoWhatsAppToDevice run; OnNext returns early while
        /// it is set.
        /// </summary>
        private bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                SetProperty(ref isLoading, value, nameof(IsLoading));
            }
        }

        /// <summary>
        /// Requires ModuleParameter to be a WhatsAppManagerParameter, since the `as` cast gives
        /// null otherwise; values not listed fall back to the Transfer title key.
        /// </summary>
        protected override string TitleKey
        {
            get
            {
               switch ((ModuleParameter as WhatsAppManagerParameter).FunctionType)
               {
                   case WhatsAppFunctionType.Backup:
                       return "DoubleConnect_Android_Tip";
                   case WhatsAppFunctionType.Transfer:
                       return "DoubleConnect_Title";
                   case WhatsAppFunctionType.Restore:
                       return "";
                   default:
                       return "DoubleConnect_Title";
               }
            }
        }

        /// <summary>
        /// Values not listed fall back to the same key as Backup.
        /// </summary>
        protected override string ButtonContentKey
        {
            get
            {
                switch ((ModuleParameter as WhatsAppManagerParameter).FunctionType)
                {
                    case WhatsAppFunctionType.Backup:
                        return "Button_Backup";
                    case WhatsAppFunctionType.Transfer:
                        return "Button_Transfer";
                    case WhatsAppFunctionType.Restore:
                        return "Button_Restore";
                    default:
                        return "Button_Backup";
                }
            }
        }


        protected override EnumTransferType TransferType
        {
            get
            {
                return (ModuleParameter as WhatsAppManagerParameter).TransferType;
            }
        }

        /// <summary>
        /// Ignores the click while a previous transfer check is still loading, then records the
        /// current selections before branching on the function type.
        /// </summary>
        protected override void OnNext()
        {
            if (IsCurrentMethodCallInvalid)
            {
                return;
            }
            if (IsLoading)
            {
                return;
            }
            // SerialNumber starts as the target's serial; the Backup branch replaces it with the
            // source's serial below.
            Parameter.TargetDevice = TargetSelectedDevice;
            Parameter.SourceDevice = SourceSelectedDevice;
            Parameter.SerialNumber = TargetDeviceSerialNumber;
            switch (Parameter.FunctionType)
            {
                case WhatsAppFunctionType.Backup:
                    // Backup only needs the source device; without WhatsApp on it, a tip is shown
                    // and nothing navigates, and the tracking event is sent only when the dialog
                    // returns true.
                    if (!SourceSelectedDevice.CheckHasInstallWhatsApp())
                    {
                        if (OpenConfirmationWindow(GetResourceValue("WhatsApp_Restore_InstallTip"), ConfirmWindowButtonType.Center))
                        {
                            TracingUserAction.Instance.SubmitAction(EventCategory.WhatsApp_to_Device, EventAction.WhatsappToDevice_CONFIRM_WINDOW_SOURCE_NO_INSTALL_WHATSAPP, "From: Back Up WhatsApp");
                        }
                        return;
                    }
                    TracingUserAction.Instance.SubmitAction(EventCategory.WhatsAppSelectQuality, EventAction.WhatsAppSelectQuality_GO_BUTTTON_CLICKED, string.Format("Source: {0}; Quality: {1}", SourceSelectedDevice.Model, SourceAllDevice.Count));
                    // A backup works on the source phone, so its serial replaces the target serial
                    // set above.
                    Parameter.SerialNumber = SourceDeviceSerialNumber;
                    RequestNavigate(RegionNames.DataManager_SwitchFunction, NavigationName.WhatsappManagerHasData);
                    break;
                case WhatsAppFunctionType.Transfer:
                    GoWhatsAppToDevice();
                    break;
                // Restore leaves only the copied device fields and does nothing further here.
                case WhatsAppFunctionType.Restore:
                    break;
            }
        }

	    /// <summary>
	    /// Chooses the registration check by source platform: an iPhone source is checked against
	    /// DataClone, any other against WhatsAppToiOSDevice, passing the target serial when a
	    /// target is set; a failed check stops before any loading starts.
	    /// </summary>
	    private void GoWhatsAppToDevice()
	    {
               if (SourceSelectedDevice.IsiPhone)
                {
                    if (!CheckIsRegisted(PageType.DataClone, Parameter.TargetDevice == null?"":Parameter.TargetDevice.SerialNumber))
                    {
                        return;
                    }
                }
                else
                {
                    if (!CheckIsRegisted(PageType.WhatsAppToiOSDevice, Parameter.TargetDevice == null ? "" : Parameter.TargetDevice.SerialNumber))
                    {
                        return;
                    }
                }
               TracingUserAction.Instance.SubmitAction(EventCategory.WhatsAppToDeviceWhatsAppBackupSelect, EventAction.WhatsAppToDeviceWhatsAppBackupSelect_GO_BUTTON_CLICKED, "Source:"+SourceSelectedDevice.Model+";Target"+TargetSelectedDevice.Model);

	       // Set before the work is queued so OnNext ignores clicks until the checks finish.
	       IsLoading = true;
	        FunctionInvoke.InvokeByTaskFactory(() =>
	        {
	            // Runs inside the queued delegate; each early return below clears IsLoading itself
	            // before leaving.
	            if (!SourceSelectedDevice.CheckHasInstallWhatsApp())
	            {
	                string content = GetResourceValue(SourceSelectedDevice.IsiPhone ? "WhatsApp_Source_iOS_No_Install_Whatsapp" : "WhatsApp_Source_No_Install_Whatsapp");
	                if (OpenConfirmationWindow(content, ConfirmWindowButtonType.Center))
	                {
	                    TracingUserAction.Instance.SubmitAction(EventCategory.WhatsApp_to_Device, EventAction.WhatsappToDevice_CONFIRM_WINDOW_SOURCE_NO_INSTALL_WHATSAPP, "From: WhatsApp to Device");
	                }
	                IsLoading = false;
	                return;
	            }
	            // The encryption and target-install checks apply only to iPhone sources; any other
	            // source goes straight to navigation once WhatsApp is found on it.
	            if (SourceSelectedDevice.IsiPhone)
	            {
	                // An encrypted backup on the source stops the flow with a prompt naming the
	                // device; the tracking event is sent before the dialog, whatever the answer.
	                if (AppleDeviceManager.Instance.GetAppleDevice(SourceSelectedDevice.SerialNumber).GetDeviceBackUpEncryption())
	                {
	                    TracingUserAction.Instance.SubmitAction(EventCategory.WhatsAppToDeviceWhatsAppBackupSelect, EventAction.WhatsappToDevice_CONFIRM_WINDOW_SOURCE_ENCRYPTION_NEED_DISABLE, "");
	                    string content = string.Format(GetResourceValue("PromptWindow_UnsetBackupEncryption"),SourceSelectedDevice.DeviceName);
	                    OpenConfirmationWindow(content, ConfirmWindowButtonType.Center);
	                    IsLoading = false;
	                    return;
	                }
	                if (!TargetSelectedDevice.CheckHasInstallWhatsApp())
	                {
	                    string content = GetResourceValue("WhatsApp_Target_No_Install_Whatsapp");
	                    if (OpenConfirmationWindow(content,ConfirmWindowButtonType.Center))
	                    {
	                        TracingUserAction.Instance.SubmitAction(EventCategory.WhatsApp_to_Device, EventAction.WhatsappToDevice_CONFIRM_WINDOW_TARGET_NO_INSTALL_WHATSAPP,"From: WhatsApp to Device");
	                    }
	                    IsLoading = false;
	                    return;
	                }
	            }
	            RequestNavigate(RegionNames.DataManager_SwitchFunction, NavigationName.WhatsappManagerHasData);
	        }, 0, TaskCreationOptions.None, null,(final) =>
	            {
	             // The last delegate also clears IsLoading, which covers the path that navigates
	             // and has no reset of its own.
	             IsLoading = false;   
	       });
	    }

        /// <summary>
        /// Resets IsLoading on each arrival so a flag left from an earlier visit cannot block
        /// OnNext, caches the typed parameter, and shows and enables the back and home buttons.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            IsLoading = false;
            Parameter = (WhatsAppManagerParameter)ModuleParameter;
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
        }

        /// <summary>
        /// After the base handling, back always returns to the SelectQuality view in the
        /// DataManager_SwitchFunction region.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            RequestNavigate(RegionNames.DataManager_SwitchFunction,NavigationName.SelectQuality);
        }
    }
}
