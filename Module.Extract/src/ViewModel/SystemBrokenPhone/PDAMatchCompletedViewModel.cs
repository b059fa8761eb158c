/*
 * Shows the PDA version of a connected Samsung phone. On start, it asks the Samsung service
 * whether matching firmware exists for the phone's region. The ROM model is either read from the
 * phone over adb on a worker thread, or taken from phoneParameter when a USB device is set; with
 * neither, the page goes back to ResultView. If the version is available, the model is updated and
 * the download starts. Otherwise WebSamRomModel is filled from the web match or from the phone's
 * own values, and PDAListView follows. Unplugging a Samsung USB device sends the user back once
 * per visit.
 */
using Core.Samsung.Enums;
using Core.Samsung.Interface;
using Core.Samsung.Model;
using Module.Base.ViewModel.Module;
using Module.Extract.Model;
using Prism.Commands;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using System;
using Module.Base.Utilities;
using Service.Android;
using Service.Android.Connection;
using Service.Android.Rom.Model;
using Utilities.ThreadInvoke;
using Core.Tracing.Enum;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class PDAMatchCompletedViewModel : ModuleBase
    {
        /// <summary>
        /// Cached cast of ModuleParameter. If the cast fails, the value from an earlier visit is
        /// kept.
        /// </summary>
        private ExtractModuleParameter _parameter;
        private string androidSystemVersion;
        private bool isLoading;
        /// <summary>
        /// Model read for the current phone. OnCommandNext overwrites its fields with the service's
        /// match before storing it in phoneParameter.
        /// </summary>
        private SamRomModel _samsungRomModel;
        private ISamsungService _samsungService;
        /// <summary>
        /// Keeps repeated disconnect events from navigating back more than once. It is reset on
        /// each visit after the model source is chosen.
        /// </summary>
        private bool jumpBack;

        public string AndroidSystemVersion
        {
            get
            {
                return androidSystemVersion;
            }
            set
            {
                SetProperty(ref androidSystemVersion, value);
            }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        public DelegateCommand CommandStart { get; }

        public PDAMatchCompletedViewModel(ISamsungService samsungService)
        {

            _samsungService = samsungService;
            CommandStart = new DelegateCommand(OnCommandNext);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            IsLoading = false;
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            if (ModuleParameter as ExtractModuleParameter != null)
            {
                _parameter = ModuleParameter as ExtractModuleParameter;
            }

            var device = _parameter?.adbDevice;
            // A phone on adb is read over it on a worker thread. A failed read or an empty PDA
            // result sends the user back.
            if (device != null && device.Status == DeviceStatus.Driver)
            {
                IsLoading = true;
                FunctionInvoke.InvokeByThread(
                        () =>
                        {
                            GetRomInfo getRomInfo = new GetRomInfo(device.SerialNumber);
                            _samsungRomModel = getRomInfo.GetSamsungRomModel();
                        },
                        "Get_MTP_RomInfo",
                        errorEvent =>
                        {
                            // A failed read leaves no model, not the one of an earlier visit.
                            _samsungRomModel = null;
                        },
                        (result) =>
                        {
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                IsLoading = false;
                                AndroidSystemVersion = _samsungRomModel?.PDAVersion;

                                if (string.IsNullOrEmpty(_samsungRomModel?.PDAVersion))
                                {
                                    OnGoBackEvent();
                                }
                            });

                        });
            }
            else if (_parameter?.usbDevice != null)
            {
                // Expects SamRomModel to have been filled earlier, because its PDA version is read
                // from it directly.
                _samsungRomModel = _parameter.phoneParameter?.SamRomModel;
                AndroidSystemVersion = _samsungRomModel.PDAVersion;
            }
            else
            {
                // The page is left at once, so no unplug handler is added.
                OnGoBackEvent();
                return;
            }
            jumpBack = false;
            // Added on each visit that stays on the page and removed in OnNavigatedFrom, so
            // handlers do not pile up across visits.
            AndroidConnect.Instance.UsbDeviceDisconnectedEvent += Instance_UsbDeviceDisconnectedEvent;
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            AndroidConnect.Instance.UsbDeviceDisconnectedEvent -= Instance_UsbDeviceDisconnectedEvent;
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate("Extract_MainView", NavigationName.ResultView);
        }

        private void Instance_UsbDeviceDisconnectedEvent(Project.AndroidData.Connect.UsbDevice device)
        {
            // Upper-casing makes the brand match case-insensitive. Unplugs of other brands, or of
            // devices with no brand, are ignored.
            if (!String.IsNullOrEmpty(device.Brand) && device.Brand.ToUpper() == "SAMSUNG")
            {
                if (!jumpBack)
                {
                    jumpBack = true;
                    OnGoBackEvent();
                }
            }
        }

        /// <summary>
        /// Does nothing unless the registration check passes. The match then runs on a worker
        /// thread, and a null model leads to no action.
        /// </summary>
        public void OnCommandNext()
        {
            if (!CheckIsRegisted(PageType.SmallToolBox,"",true,false))
            {
                return;
            }
         
            FunctionInvoke.InvokeByThread(() =>
            {
                IsLoading = true;
                if (_samsungRomModel != null)
                {
                    RomInfo romInfo = new RomInfo();
                    // The PDA to look up is the displayed one, which equals the model's PDA
                    // version.
                    romInfo.PDA = AndroidSystemVersion;

                    RomInfo webExistRomInfo = new RomInfo();
                    // Both RomInfo objects are passed by ref, so the service can fill or replace
                    // them. The code below reads romInfo as the match when it is available, and
                    // webExistRomInfo as an alternative when it is not.
                    var available = _samsungService.CheckVersionAvailable(_samsungRomModel.Region, ref romInfo, ref webExistRomInfo);
                    if (!available)
                    {


                        FunctionInvoke.InvokeByMainThread(()=> {
                            // An empty web PDA means there is no alternative, so the phone's own
                            // values are copied into WebSamRomModel before the PDA list is shown.
                            if (String.IsNullOrEmpty(webExistRomInfo.PDA))
                            {
                                IsLoading = false;
                                _parameter.phoneParameter.WebSamRomModel = new SamRomModel();
                                _parameter.phoneParameter.WebSamRomModel.PDAVersion = _samsungRomModel.PDAVersion;
                                _parameter.phoneParameter.WebSamRomModel.CSCVersion = _samsungRomModel.CSCVersion;
                                _parameter.phoneParameter.WebSamRomModel.MODEMVersion = _samsungRomModel.MODEMVersion;
                                _parameter.phoneParameter.WebSamRomModel.Region = _samsungRomModel.Region;
                                _parameter.phoneParameter.WebSamRomModel.Model = _samsungRomModel.Model;
                                RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.PDAListView);
                            }
                            else
                            {
                                FunctionInvoke.InvokeByMainThread(() =>
                                {
                                    // Only this branch sets IsFromPDAMatch; the copy from the
                                    // phone's own values above leaves it unchanged.
                                    _parameter.IsFromPDAMatch = true;

                                            _parameter.phoneParameter.WebSamRomModel = new SamRomModel();
                                            _parameter.phoneParameter.WebSamRomModel.PDAVersion = webExistRomInfo.PDA;
                                            _parameter.phoneParameter.WebSamRomModel.CSCVersion = webExistRomInfo.CSC;
                                            _parameter.phoneParameter.WebSamRomModel.MODEMVersion = webExistRomInfo.ModemCP;
                                            _parameter.phoneParameter.WebSamRomModel.Region = webExistRomInfo.Region;
                                            _parameter.phoneParameter.WebSamRomModel.Model = webExistRomInfo.Model;
                                            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.PDAListView);
                                });
                            }
                        });

                        return;
                    }

                    {
                        // The service's RomInfo replaces every version field of the phone's model.
                        // That model then becomes SamRomModel, which DownloadAndroidRomViewModel
                        // prefers over WebSamRomModel.
                        _samsungRomModel.Model = romInfo.Model;
                        _samsungRomModel.CSCVersion = romInfo.CSC;
                        _samsungRomModel.PDAVersion = romInfo.PDA;
                        _samsungRomModel.MODEMVersion = romInfo.ModemCP;
                        _samsungRomModel.Region = romInfo.Region;
                        _parameter.phoneParameter.SamRomModel = _samsungRomModel;

                        _parameter.IsFromPDAMatch = true;
                        RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.DownloadAndroidRom);
                    }
                }
            });
        }
    }
}
