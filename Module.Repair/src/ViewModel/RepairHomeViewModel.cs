/*
 * Runs the repair module's start page, where one Next command checks what is connected and picks
 * the next view. A Samsung device on ADB goes straight to detection. A Samsung device seen only
 * over USB gets a driver install and a ROM read on a worker thread, and a main-thread callback
 * then routes to detection or to the manual page. Xiaomi, Redmi and HUAWEI matches share one path,
 * and anything else asks the user to pick a brand in dialogs. Each route writes what later views
 * need into the shared RepairModuleParameter before it navigates.
 */
using Module.Base.Model;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.DialogWindow;
using Module.Repair.Model;
using Prism.Commands;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Service.Android.Connection;
using System;
using System.Windows;
using Utilities.ThreadInvoke;

namespace Module.Repair.ViewModel
{
    public class RepairHomeViewModel : Module.Base.ViewModel.Module.ModuleBase
    {
        #region
        #region 變數
        /// <summary>
        /// Filled on a worker thread by the USB branch and read in its main-thread callback; it is
        /// cleared before each run, so a read that throws leaves it null.
        /// </summary>
        Service.Android.Rom.Model.SamRomModel samRomModel = null;
        #endregion

        #region 屬性
        /// <summary>
        /// Bound by the view to block input while the USB branch reads the ROM on a worker thread;
        /// set true before the thread starts and false in its main-thread callback.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// 是否為讀取之中
        /// 讀取狀態下戶畫面不操作
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        public DelegateCommand CommandNext { get; }
        #endregion

        public RepairHomeViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);
        }

        #region 事件處理
        /// <summary>
        /// Next按下去要執行的事件
        /// </summary>
        private void OnCommandNext()
        {
            // The shared module parameter is assumed to be a RepairModuleParameter; every branch
            // below writes its results into it.
            var repairModuleParameter = ModuleParameter as RepairModuleParameter;
            // Clears any ADB device kept from an earlier click, so only the ADB branch can leave
            // one set for the next view.
            repairModuleParameter.adbDevice = null;
            repairModuleParameter.DeviceBrand = Module.Base.Enums.BrandEnum.Samsung;
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.RepairMainClickNext, Module.Base.Model.Parameter.TrackingLableType.None, "Click");

            // The branches are tried in order, so a Samsung device on ADB wins over the same
            // device on USB, and both win over the description-based brand matches.
            var androidConnect = AndroidConnect.Instance;


            //有連線到ADB Samsung裝置
            if (androidConnect.IsHasSamsungDevice)
            {
                // Stops here when the device check fails, before any device is stored or any
                // navigation happens.
                if (!CheckIsConnectedSignleAdbDevice())
                {
                    return;
                }

                // Only this branch navigates without a GuideParameter; the detect view gets the
                // ADB device through the module parameter instead.
                repairModuleParameter.adbDevice = androidConnect.GetSamsungDevice;
                RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Detect);
            }
            else if (androidConnect.IsHasUsbSamsungDevice)
            {
                this.IsLoading = true;
                // A model read on an earlier click must not stand for this read, which may fail.
                samRomModel = null;
                // The driver install and ROM read run off the UI thread; samRomModel carries the
                // result to the callback, which must touch bound state and navigation on the main
                // thread.
                FunctionInvoke.InvokeByThread(
                    action: () =>
                    {
                        UsbDevice usbDevice = androidConnect.GetSamsungUsbDevice;
                        //未使用Core Sam，換成在Repair安裝DRIVER
                        Core.AndroidConnect.New.DeviceConnection.Instance.InstallSamsungDriver(usbDevice.VID, usbDevice.PID);

                        Service.Android.Rom.GetMTPRomInfo getRom = new Service.Android.Rom.GetMTPRomInfo();
                        // If this read throws, samRomModel stays null from the reset above, and
                        // the callback takes the fallback route.
                        samRomModel = getRom.GetSamsungRomModel(androidConnect.IsFlashMode());
                    },
                taskName: "Get_MTP_RomInfo",
                callback: (bool result) =>
                {
                    FunctionInvoke.InvokeByMainThread(
                   action: () =>
                   {
                       this.IsLoading = false;

                       // The guide parameter is added before either navigation below, so both
                       // target views can find the page to return to and the brand.
                       GuideParameter guideParameter = new GuideParameter()
                       {
                           PreRegionName = RegionNames.Repair_MainView,
                           PreViewName = NavigationName.Repair_MainView,
                           BrandEnum = Module.Base.Enums.BrandEnum.Samsung,
                       };
                       this.AddNavigateParameter(NavigationParameter.GuideParameter, guideParameter);

                       // A non-null model means the read finished; the USB device and model are
                       // stored for the detect view. Otherwise the user goes to the manual page.
                       if (samRomModel != null)
                       {
                           repairModuleParameter.usbDevice = androidConnect.GetSamsungUsbDevice;
                           repairModuleParameter.SamRomModel = this.samRomModel;

                           RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Detect);
                       }
                       else
                       {
                           RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_MainView_1);
                       }
                   });
                },
                errorCallback: (string errorEvet) =>
                {
                });
            }
            else if (androidConnect.CompareBrandByDescription(Module.Base.Enums.BrandEnum.Xiaomi.ToString()))
            {
                // Xiaomi, Redmi and HUAWEI all go through OnGoToXiaomi, and the matched brand is
                // passed along.
                OnGoToXiaomi(Module.Base.Enums.BrandEnum.Xiaomi);
            }
            else if (androidConnect.CompareBrandByDescription(Module.Base.Enums.BrandEnum.Redmi.ToString()))
            {
                OnGoToXiaomi(Module.Base.Enums.BrandEnum.Redmi);
            }
            else if (androidConnect.CompareBrandByDescription(Module.Base.Enums.BrandEnum.HUAWEI.ToString()))
            {
                OnGoToXiaomi(Module.Base.Enums.BrandEnum.HUAWEI);
            }
            else
            {
                // The refurbish redirect window is shown first; the brand picker opens only after
                // it.
                OpenDialogWindow(Project.Enums.Control.DialogWindowName.OtherDeviceRedirectRefurbishWindow, "", true);

                //直接顯示手機型號選擇
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.RepairOtherDeviceClickFormButton, Module.Base.Model.Parameter.TrackingLableType.None, "Click");
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.RepairDeviceSelectShow, "1");

                DialogWindowResult dialogResult = OpenDialogWindowNew(Project.Enums.Control.DialogWindowName.OtherDeviceBrandSelect, "", true);
                // Cancelling the picker or getting no brand model back ends the click with nothing
                // stored beyond the Samsung brand set above.
                if (dialogResult.Result == false)
                {
                    return;
                }
                DeviceBrandModel deviceBrandModel = dialogResult.Parameters.GetValue<DeviceBrandModel>(Project.Enums.Control.DialogWindowParameter.DeviceBrandModel.ToString());
                if (deviceBrandModel == null)
                {
                    return;
                }
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.RepairDeviceSelect, Module.Base.Model.Parameter.TrackingLableType.DeviceBrandName, $"{deviceBrandModel.BrandType}");
                // Brands without a case here fall through the switch, and the click does nothing
                // more.
                switch (deviceBrandModel.BrandType)
                {
                    case Module.Base.Enums.BrandEnum.Samsung:
                        {
                            OnNext();
                        }
                        break;
                    case Module.Base.Enums.BrandEnum.Xiaomi:
                    case Module.Base.Enums.BrandEnum.Redmi:
                    case Module.Base.Enums.BrandEnum.HUAWEI:
                        {
                            OnGoToXiaomi(deviceBrandModel.BrandType);
                        }
                        break;

                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// Samsung picked by hand skips the device check and goes to the manual page with a Samsung
        /// guide parameter.
        /// </summary>
        private void OnNext()
        {
            var repairModuleParameter = ModuleParameter as RepairModuleParameter;
            repairModuleParameter.DeviceBrand = Module.Base.Enums.BrandEnum.Samsung;
            GuideParameter guideParameter = new GuideParameter()
            {
                PreRegionName = Project.Enums.Control.RegionNames.Repair_MainView,
                PreViewName = Project.Enums.Control.NavigationName.Repair_MainView,
                BrandEnum = Module.Base.Enums.BrandEnum.Samsung,
            };
            this.AddNavigateParameter(NavigationParameter.GuideParameter, guideParameter);

            RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_MainView_1);
        }

        /// <summary>
        /// 前往小米畫面
        /// </summary>
        private void OnGoToXiaomi(Module.Base.Enums.BrandEnum brandType)
        {
            // Also used for brands picked in the dialog, so even a hand-picked brand needs the
            // device check to pass.
            if (!CheckIsConnectedSignleAdbDevice())
            {
                return;
            }

            var repairModuleParameter = ModuleParameter as RepairModuleParameter;
            repairModuleParameter.DeviceBrand = brandType;
            // IsFixXiaomi marks this guide as the Xiaomi-path guide for the next page; it is set
            // for every brand passed in, including HUAWEI.
            GuideParameter guideParameter = new GuideParameter()
            {
                PreRegionName = RegionNames.Repair_MainView,
                PreViewName = NavigationName.Repair_MainView,
                BrandEnum = brandType,
                IsFixXiaomi = true
            };
            this.AddNavigateParameter(NavigationParameter.GuideParameter, guideParameter);
            RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_MainView_1);
        }
        #endregion
        #endregion

        #region 實作 - Region 導航處理服務
        /// <summary>
        /// 當準備導航至目標 View 之前所要執行操作
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Runs each time this page is shown and turns the Samsung driver check back on.
            base.OnNavigatedTo(navigationContext);
            //重新啟動driver檢查功能
            AndroidConnect.Instance.ChangeCheckSamsungDriverStatus(true);

            //是否顯示最上方導航列的回主目錄按鈕
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            // This is the module's start page, so only the home button is shown and there is no
            // back button.
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;

            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.RepairMainEnterPage);
        }
        #endregion
    }
}
