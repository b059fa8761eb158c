/*
 * Reads a firmware version code typed by the user and checks it against a Samsung version service
 * on a worker thread, then routes by the result. If the service accepts the code, the matching ROM
 * details are stored in the shared RepairModuleParameter and the flow moves on. Otherwise the
 * code's length and the service's second result choose between an input error, a phone-model guess
 * built from the code, or stored web ROM details before the model-select page opens. Each visit
 * clears the input, and going back drops both stored ROM models.
 */
using Module.Base.Model;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Service.Android.Connection;
using System;
using System.Diagnostics;
using Core.Samsung.Interface;
using Core.Samsung.Model;

using System.Windows;
using System.Windows.Controls;
using Module.Repair.Model;
using Utilities.Win32;
using Utilities.ThreadInvoke;

namespace Module.Repair.ViewModel
{
    public class RepairSystemBrandViewModel : Module.Base.ViewModel.Module.ModuleBase
    {
        #region
        #region 變數
        #endregion

        #region 屬性
        /// <summary>
        /// Injected through the constructor; only its version check is used here.
        /// </summary>
        private Core.Samsung.Interface.ISamsungService _samsungService = null;

        private string _androidSystemVersion = "";
        public string AndroidSystemVersion
        {
            get { return _androidSystemVersion; }
            set
            {
                // Input is stored in upper case, so the length rules and the model prefix built
                // below always see upper-case text.
                value = value.ToUpper();
                SetProperty(ref _androidSystemVersion, value);
            }
        }

        public DelegateCommand CommandNext { get; }

        private bool textInputEnabled = true;
        public bool TextInputEnabled
        {
            get => textInputEnabled;
            set { SetProperty(ref textInputEnabled, value); }
        }

        private bool _isLoading = false;
        /// <summary>
        /// 是否為讀取之中
        /// 讀取狀態下戶畫面不操作
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }
        #endregion

        public RepairSystemBrandViewModel(ISamsungService samsungService)
        {
            _samsungService = samsungService;
            CommandNext = new DelegateCommand(OnCommandNext);
        }
        #endregion

        #region
        /// <summary>
        /// Clears the typed code and re-enables input on every visit, so a code from an earlier
        /// pass is never reused.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            //是否顯示最上方導航列的回主目錄按鈕
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;

            //清除
            AndroidSystemVersion = "";
            TextInputEnabled = true;
        }

        /// <summary>
        /// Drops both the local and the web ROM models before returning home, so the next flow does
        /// not start with stale ROM data.
        /// </summary>
        public override void OnGoBackEvent()
        {
            (ModuleParameter as RepairModuleParameter).SamRomModel = null;
            (ModuleParameter as RepairModuleParameter).WebSamRomModel = null;
            RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_HomeView);
        }

        #region 事件處理
        /// <summary>
        /// 檢查條件是否滿足
        /// </summary>
        private bool CheckCondition()
        {
            // An empty code shows the input error and stops the Next command before any network
            // work starts.
            if (string.IsNullOrEmpty(_androidSystemVersion))
            {
                OpenConfirmationWindow(GetResourceValue("Repair_Device_Code_To_PC_Error_Input"), ConfirmWindowButtonType.OK, "", "", "");
                return false;
            }
            // Trims the backing field directly, which skips the upper-casing setter and raises no
            // change notification, so the bound text box keeps its untrimmed text.
            _androidSystemVersion = _androidSystemVersion.Trim();
            return true;
        }

        private void OnCommandNext()
        {
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.RepairRomInputPageClickNext, Module.Base.Model.Parameter.TrackingLableType.None, "Click");
            if (!CheckCondition())
            {
                return;
            }

            // Cleared again in the callback passed below, once the worker action has run.
            IsLoading = true;
            FunctionInvoke.InvokeByThread(
                        action: () =>
                        {
                            // With no internet, the page marks the transfer as failed and
                            // navigates to the driver page on the main thread, then skips the
                            // version check.
                            if (!Win32API.VerifyInternetConnected())
                            {
                                FunctionInvoke.InvokeByMainThread(
                               action: () =>
                               {
                                   Trace.TraceInformation("download rom failed,not internet");

                                   RepairModuleParameter repairModuleParameter = ModuleParameter as RepairModuleParameter;
                                   repairModuleParameter.IsTransferSuccess = false;

                                   RequestNavigate(RegionNames.Repair_MainView, NavigationName.InstallDriver);
                               });
                                return;
                            }
                            // The typed code goes in as the PDA of the query. Both RomInfo objects
                            // are passed by ref, so the service can fill in the matched version
                            // and any version known on the web.
                            Core.Samsung.Model.RomInfo serverRomInfo = new Core.Samsung.Model.RomInfo();
                            serverRomInfo.PDA = AndroidSystemVersion;

                            Core.Samsung.Model.RomInfo webExistRomInfo = new Core.Samsung.Model.RomInfo();

                            // On success, the filled server info is copied field by field into a
                            // fresh SamRomModel for the next page, and IsRetry is reset.
                            if (_samsungService.CheckVersionAvailable(null, ref serverRomInfo, ref webExistRomInfo))
                            {
                                (ModuleParameter as RepairModuleParameter).SamRomModel = new Service.Android.Rom.Model.SamRomModel();
                                (ModuleParameter as RepairModuleParameter).SamRomModel.PDAVersion = serverRomInfo.PDA;
                                (ModuleParameter as RepairModuleParameter).SamRomModel.CSCVersion = serverRomInfo.CSC;
                                (ModuleParameter as RepairModuleParameter).SamRomModel.MODEMVersion = serverRomInfo.ModemCP;
                                (ModuleParameter as RepairModuleParameter).SamRomModel.Region = serverRomInfo.Region;
                                (ModuleParameter as RepairModuleParameter).SamRomModel.Model = serverRomInfo.Model;

                                //記錄遠端版本資訊
                                (ModuleParameter as RepairModuleParameter).IsRetry = false;
                                FunctionInvoke.InvokeByMainThread(
                               action: () =>
                               {
                                   RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_MainView_2);
                               });
                            }
                            else
                            {

                                // A failed check with a code shorter than 12 characters is treated
                                // as bad input and shows the same error as an empty code.
                                if (AndroidSystemVersion.Length < 12)
                                {
                                    OpenConfirmationWindow(GetResourceValue("Repair_Device_Code_To_PC_Error_Input"), ConfirmWindowButtonType.OK, "", "", "");
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(webExistRomInfo.PDA))
                                    {
                                        // With no web PDA, a model name is guessed from the code
                                        // minus its last 8 characters; for example, a 13-character
                                        // code "ABCDEFGHIJKLM" keeps its first 5 characters and
                                        // gives "SM-ABCDE".
                                        IsLoading = false;
                                        (ModuleParameter as RepairModuleParameter).WebPhoneModel = "SM-" + AndroidSystemVersion.Substring(0, AndroidSystemVersion.Length - 8);
                                        RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Phone_Model_Select);
                                    }
                                    else
                                    {
                                        // When the web lookup found a PDA, its details are stored
                                        // as WebSamRomModel on the main thread before the
                                        // model-select page opens.
                                        FunctionInvoke.InvokeByMainThread(
                                        action: () =>
                                        {
                                            (ModuleParameter as RepairModuleParameter).WebSamRomModel = new Service.Android.Rom.Model.SamRomModel();
                                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion = webExistRomInfo.PDA;
                                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.CSCVersion = webExistRomInfo.CSC;
                                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.MODEMVersion = webExistRomInfo.ModemCP;
                                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region = webExistRomInfo.Region;
                                            (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model = webExistRomInfo.Model;

                                            RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Phone_Model_Select);
                                        });
                                    }
                                }

                            }

                        },
                        callback: (result) =>
                        {
                            // Resets the loading flag however the action above ended, including
                            // the routes that have already navigated away.
                            IsLoading = false;
                        },
                        errorCallback: (error) =>
                        {

                        },
                        taskName: "Check_Version_Vailable_Thread");
        }
        #endregion





        #endregion
    }
}
