/*
 * Shows the connected device's PDA version and, on the start command, sends the repair either to
 * the connect page or to the web download page. On arrival, a device in driver status has its ROM
 * info read on a worker thread. A USB device instead reuses the SamRomModel already on the module
 * parameter, and with neither the user is sent back. The start command checks the version for the
 * model's region: a pass copies the checked info into the cached model and opens the connect page,
 * while a failure fills WebSamRomModel and opens the download page. A disconnect handler is added
 * on arrival and removed on leaving, and it sends the user back at most once per visit.
 */
using Core.Samsung.Interface;
using Module.Base.Enums;
using Module.Base.ViewModel.Module;
using Module.Repair.Model;
using Utilities.ThreadInvoke;
using Prism.Commands;
using Core.Samsung.Model;
using Service.Android;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Control;
using Service.Android.Connection;
using Project.AndroidData.Connect;

namespace Module.Repair.ViewModel.Guide
{
    public class AndroidConnectedViewModel : ModuleBase
    {
        //登录时读取到的PDA Android系统版本
        string androidSystemVersion;
        /// <summary>
        /// Bound to the view and also used as the PDA value that OnCommandNext passes to the
        /// version check, so it must be set before the start command is useful.
        /// </summary>
        public string AndroidSystemVersion
        {
            get { return androidSystemVersion; }
            set { SetProperty(ref androidSystemVersion, value); }
        }

        /// <summary>
        /// Filled in OnNavigatedTo and null after a failed read. On a passed check it is updated in
        /// place and then placed on the module parameter, so the connect page receives this same
        /// object.
        /// </summary>
        Service.Android.Rom.Model.SamRomModel _samsungRomModel;

        ISamsungService _samsungService;
        public AndroidConnectedViewModel(ISamsungService samsungService)
        {
            _samsungService = samsungService;
            CommandStart = new DelegateCommand(OnCommandNext);
        }

        /// <summary>
        /// Runs the version check on a worker thread so the network or device call does not block
        /// the UI.
        /// </summary>
        public void OnCommandNext()
        {
            FunctionInvoke.InvokeByThread(() =>
            {
                IsLoading = true;
                // Without a model there is nothing to check, so the command stops after raising
                // the loading flag.
                if(_samsungRomModel != null)
                {
                    RomInfo romInfo = new RomInfo();
                    romInfo.PDA = AndroidSystemVersion;
                    RomInfo webExistRomInfo = new RomInfo();
                    // After a true result the fields of romInfo are copied into the cached model;
                    // after false, webExistRomInfo decides which versions the download page gets.
                    if (!_samsungService.CheckVersionAvailable(_samsungRomModel.Region, ref romInfo, ref webExistRomInfo))
                    {
                        FunctionInvoke.InvokeByMainThread(() =>
                        {
                            // An empty PDA in the web result means no web match to offer, so the
                            // download page gets the device's own versions instead; otherwise it
                            // gets the web versions, with ModemCP used as the modem version.
                            if (string.IsNullOrEmpty(webExistRomInfo.PDA))
                            {
                                IsLoading = false;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel = new Service.Android.Rom.Model.SamRomModel();
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion = _samsungRomModel.PDAVersion;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.CSCVersion = _samsungRomModel.CSCVersion;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.MODEMVersion = _samsungRomModel.MODEMVersion;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region = _samsungRomModel.Region;
                                (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model = _samsungRomModel.Model;
                                RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Web_Download_Rom);
                            }
                            else
                            {
                                FunctionInvoke.InvokeByMainThread(() =>
                                {
                                    (ModuleParameter as RepairModuleParameter).WebSamRomModel = new Service.Android.Rom.Model.SamRomModel();
                                    (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion = webExistRomInfo.PDA;
                                    (ModuleParameter as RepairModuleParameter).WebSamRomModel.CSCVersion = webExistRomInfo.CSC;
                                    (ModuleParameter as RepairModuleParameter).WebSamRomModel.MODEMVersion = webExistRomInfo.ModemCP;
                                    (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region = webExistRomInfo.Region;
                                    (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model = webExistRomInfo.Model;
                                    RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Web_Download_Rom);
                                });
                            }
                        });
                        // Returning here leaves the cached model untouched and skips the
                        // navigation to the connect page.
                        return;
                    }
                    // All five fields are overwritten from the checked info before the model is
                    // shared, and IsRetry is cleared so the connect page starts a fresh attempt.
                    _samsungRomModel.Model = romInfo.Model;
                    _samsungRomModel.CSCVersion = romInfo.CSC;
                    _samsungRomModel.PDAVersion = romInfo.PDA;
                    _samsungRomModel.MODEMVersion = romInfo.ModemCP;
                    _samsungRomModel.Region = romInfo.Region;
                    (ModuleParameter as RepairModuleParameter).SamRomModel = _samsungRomModel;
                    (ModuleParameter as RepairModuleParameter).IsRetry = false;
                    RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Android_Connect);
                }
                
            });
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            //控件hold三秒不离开页面后 全局属性loading为true 返回时消失
            IsLoading = false;
            base.OnNavigatedTo(navigationContext);
            // The navigation bar state is restored on every arrival, since other pages switch
            // these buttons off.
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            //检测android系统版本是否再非root的情况下也可以读取到
            AdbDevice device = (ModuleParameter as RepairModuleParameter).adbDevice;
            // Only a device in driver status is read here; the read is tagged "Get_MTP_RomInfo"
            // and its final callback moves back to the UI thread before touching bound properties.
            if (device != null && device.Status == DeviceStatus.Driver)
            {
                IsLoading = true;
                FunctionInvoke.InvokeByThread(() =>
                {
                    GetRomInfo getRomInfo = new GetRomInfo(device.SerialNumber);
                    _samsungRomModel = getRomInfo.GetSamsungRomModel();
                },
                "Get_MTP_RomInfo",
                (string errorEvent) =>
                {
                    // A failed read leaves no model, not the one of an earlier visit.
                    _samsungRomModel = null;
                },
                (bool result) =>
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        IsLoading = false;
                        // Reading the device can fail, so a missing model or an empty PDA version
                        // sends the user back instead of continuing.
                        AndroidSystemVersion = _samsungRomModel?.PDAVersion;
                        if(string.IsNullOrEmpty(_samsungRomModel?.PDAVersion))
                        {
                            OnGoBackEvent();
                        }
                    });
                });
            }
            else if((ModuleParameter as RepairModuleParameter).usbDevice != null)
            {
                // The USB path expects SamRomModel to have been set together with usbDevice,
                // because its PDAVersion is read without a null check.
                _samsungRomModel = (ModuleParameter as RepairModuleParameter).SamRomModel;
                AndroidSystemVersion = _samsungRomModel.PDAVersion;
            }
            else
            {
                // The page is left at once, so no disconnect handler is added.
                OnGoBackEvent();
                return;
            }
            // Reset on each visit so that the disconnect handler can send the user back again on a
            // later visit.
            jumpBack = false;
            // AndroidConnect.Instance is a shared singleton, so this subscription must be matched
            // by the removal in OnNavigatedFrom or the handler keeps firing after the page is
            // left.
            AndroidConnect.Instance.UsbDeviceDisconnectedEvent += Instance_UsbDeviceDisconnectedEvent;
        }

        bool jumpBack;
        private void Instance_UsbDeviceDisconnectedEvent(UsbDevice device)
        {
            // A null or empty Brand is ignored and the comparison ignores letter case. jumpBack
            // stops a second disconnect event from requesting another go-back before the first
            // takes effect.
            if ((!string.IsNullOrEmpty(device.Brand)) && device.Brand.ToUpper() == "SAMSUNG" && (!jumpBack))
            {
                jumpBack = true;
                OnGoBackEvent();
            }
        }

        public override void OnNavigatedFrom(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removing the handler here pairs with the subscription made on each arrival, so the
            // handler is never attached more than once.
            AndroidConnect.Instance.UsbDeviceDisconnectedEvent -= Instance_UsbDeviceDisconnectedEvent;
        }

        /// <summary>
        /// Both ROM models are cleared so the device guide starts over and the download page's null
        /// checks do not pick up data from this device.
        /// </summary>
        public override void OnGoBackEvent()
        {
            (ModuleParameter as RepairModuleParameter).SamRomModel = null;
            (ModuleParameter as RepairModuleParameter).WebSamRomModel = null;
            RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Guide_Device);
        }

        bool isLoading;
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        /// <summary>
        /// Bound to the start button and wired to OnCommandNext in the constructor.
        /// </summary>
        public DelegateCommand CommandStart { get; }
    }
}
