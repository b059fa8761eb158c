/*
 * Shows a page where the user types a device code when the ROM could not be read from the phone.
 * Next checks that the code is not empty and that the device is registered, then runs
 * FindCurrentRom on a worker thread. FindCurrentRom checks for internet and asks ISamsungService
 * whether a ROM exists for that code. A found ROM goes into phoneParameter.SamRomModel and the
 * user moves to mode select. A web suggestion goes into WebSamRomModel, also leading to mode
 * select; with no suggestion, a guessed model name is stored and the user goes to the
 * ROM-not-found page. CheckNetComplete clears IsLoading when the worker ends.
 */
using Module.Base.Enums;
using Module.Base.Model;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Module.Extract.Model;
using Module.Extract.Model.Phone;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Events.FunctionButton;
using Service.Android.Rom;
using Service.Android.Rom.Model;
using System;
using System.Diagnostics;
using Service.Android.Connection;
using Core.Samsung.Model;
using Core.Samsung.Interface;
using Utilities.Win32;
using Utilities.WPF;
using Utilities.ThreadInvoke;
using Core.Tracing.Enum;
using Utilities;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class RepairSystemBrandViewModel : ModuleBase
    {
        /// <summary>
        /// Injected through the constructor; used in FindCurrentRom.
        /// </summary>
        private ISamsungService _samsungService;

        /// <summary>
        ///     机型code
        /// </summary>
        private string _androidSystemVersion;
        /// <summary>
        /// Cleared on each arrival and trimmed by CheckCondition before the lookup.
        /// </summary>
        public string AndroidSystemVersion
        {
            get { return _androidSystemVersion; }
            set { SetProperty(ref _androidSystemVersion, value); }
        }

        /// <summary>
        /// Reset to true on each arrival; no other line in this class changes it.
        /// </summary>
        private bool textInputEnabled = true;
        public bool TextInputEnabled
        {
            get { return textInputEnabled; }
            set { SetProperty(ref textInputEnabled, value); }
        }

        /// <summary>
        /// Set in OnCommandNext; cleared by CheckNetComplete and in one FindCurrentRom branch.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
        
        public DelegateCommand CommandNext { get; private set; }

        public RepairSystemBrandViewModel(ISamsungService samsungService)
        {
            _samsungService = samsungService;
            CommandNext = new DelegateCommand(OnCommandNext);
        }

        #region - Overrids Methods -

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // 阻止第三方设备连接
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(false);
            // Unlike the home page, this page shows an enabled back button.
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;

            AndroidSystemVersion = "";
            TextInputEnabled = true;
        }

        /// <summary>
        /// Returns to manual code input with the same front-page guide parameter the home page
        /// uses, and re-enables function buttons disabled on arrival.
        /// </summary>
        public override void OnGoBackEvent()
        {
            GuideParameter param = new GuideParameter()
            {
                PreRegionName = RegionNames.ExtractSwitchFunction,
                PreViewName = NavigationName.Extract_FrontPage,
                BrandEnum = BrandEnum.Not

            };

            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
            AddNavigateParameter(NavigationParameter.EnterRecoveryModule, param);
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_InputSamCode);
        }
        #endregion

        #region - Methods -
        /// <summary>
        ///     检验工具是否处于可用状态
        /// </summary>
        /// <returns></returns>
        private bool CheckCondition()
        {
            // Null or empty input gets the input-error dialog and stops Next.
            if (string.IsNullOrEmpty(_androidSystemVersion))
            {
                OpenConfirmationWindow(GetResourceValue("Repair_Device_Code_To_PC_Error_Input"), ConfirmWindowButtonType.OK);
                return false;
            }

            // Stores the trimmed code in the field, so FindCurrentRom reads it without surrounding
            // spaces.
            _androidSystemVersion = _androidSystemVersion.Trim();
            return true;
        }
        #region OnDownloadButton

        private void OnCommandNext()
        {
            // The tracking click is sent before validation, so rejected input is counted too.
            ModuleParameter.SubmitAction(
                            EventAction.Click,
                            TrackingLableType.Extract,
                            "Click",
                            (ModuleParameter as ExtractModuleParameter).SelectedTypeString);
            
            // 固件输入不合法
            if (!CheckCondition())
                return;
            //检查设备是否注册
            if (!CheckIsRegisted(PageType.RecoveryGuide))
                return;

            // 开始后台运行流水完成整机修复配置线程
            IsLoading = true;
            // FindCurrentRom runs on a worker thread; the error callback does nothing, and
            // CheckNetComplete runs when the thread ends.
            FunctionInvoke.InvokeByThread(FindCurrentRom, "Check_Version_Vailable_Thread", delegate(string error)
            {
                
            }, CheckNetComplete);
        }

        #endregion OnDownloadButton        
        /// <summary>
        /// 查找当前版本
        /// </summary>
        private void FindCurrentRom()
        {
            // 未连接网络
            if (!Win32API.VerifyInternetConnected()) 
            {
                // With no internet, the main thread marks the transfer as failed and shows the
                // try-again page; the return skips the ROM lookup.
                FunctionInvoke.InvokeByMainThread(delegate
                {
                    //未连接网络
                    Trace.TraceInformation("download rom failed,not internet");
                    (ModuleParameter as ExtractModuleParameter).IsTransferSuccess = false;
                    RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_TryAgainAtLater);
                });
                return;
            }
            //检查该固件是否能获取到
            RomInfo model = new RomInfo();
            // The code goes in as PDA. On success, the service fills model by ref; webExistRomInfo
            // can carry a suggested ROM.
            model.PDA = AndroidSystemVersion;
            RomInfo webExistRomInfo = new RomInfo();
            if (!_samsungService.CheckVersionAvailable(null, ref model, ref webExistRomInfo))
            {
                // Codes shorter than 12 characters get the input-error dialog.
                if (AndroidSystemVersion.Length < 12)
                {
                    OpenConfirmationWindow(GetResourceValue("Repair_Device_Code_To_PC_Error_Input"), ConfirmWindowButtonType.OK);
                }
                else
                {
                    //webExistRomInfo中有推荐器机型构建型号
                    if (string.IsNullOrEmpty(webExistRomInfo.PDA))
                    {
                        IsLoading = false;
                        (ModuleParameter as ExtractModuleParameter).phoneParameter.WebPhoneModel = "SM-" + AndroidSystemVersion.Substring(0, AndroidSystemVersion.Length - 8);
                        RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_RomNotFound);
                    }
                    else
                    {
                        // The suggested ROM goes into WebSamRomModel, kept apart from SamRomModel,
                        // before mode select.
                        FunctionInvoke.InvokeByMainThread(delegate
                        {
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel = new SamRomModel();
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.PDAVersion = webExistRomInfo.PDA;
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.CSCVersion = webExistRomInfo.CSC;
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.MODEMVersion = webExistRomInfo.ModemCP;
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region = webExistRomInfo.Region;
                            (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model = webExistRomInfo.Model;

                            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_ModeSelect);
                        });
                    }
                }
            }
            else
            {
                // The service found the ROM, so its filled fields become
                // phoneParameter.SamRomModel.
                PhoneParameter phoneParameter = (ModuleParameter as ExtractModuleParameter).phoneParameter;
                phoneParameter.SamRomModel = new SamRomModel();
                phoneParameter.SamRomModel.PDAVersion = model.PDA;
                phoneParameter.SamRomModel.CSCVersion = model.CSC;
                phoneParameter.SamRomModel.MODEMVersion = model.ModemCP;
                phoneParameter.SamRomModel.Region = model.Region;
                phoneParameter.SamRomModel.Model = model.Model;

                FunctionInvoke.InvokeByMainThread(delegate
                {
                    RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_ModeSelect);
                });
            }
        }

        /// <summary>
        /// Does the same as the no-internet branch of FindCurrentRom: marks the transfer failed and
        /// shows try-again.
        /// </summary>
        private void CheckNetFail()
        {
            //未连接网络
            Trace.TraceInformation("download rom failed,not internet");
            (ModuleParameter as ExtractModuleParameter).IsTransferSuccess = false;
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_TryAgainAtLater);
        }

       
        /// <summary>
        /// 转向机型选择界面
        /// </summary>
        private void NavigateModeSelect()
        {
            // Goes to the mode-select view.
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_ModeSelect);
        }

        
        /// <summary>
        /// 网络检查完成
        /// </summary>
        private void CheckNetComplete(bool result)
        {
            // The result flag is not read; the handler only ends the loading state.
            IsLoading = false;
        }
        #endregion
    }
}
