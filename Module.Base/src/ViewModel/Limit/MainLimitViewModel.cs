/*
 * Drives a licence-limit dialog that lists what each function can do without a licence, lets the
 * user buy one in a web page, and activates an order by email and order ID. When the dialog opens,
 * the FunctionModel in its parameters picks either one function's feature rows or an overview of
 * all eight functions. Verifying an order runs on a worker thread and returns one OrderInfo per
 * product. A single product is bound at once; several products switch the panel to a selection
 * list first. Binding results, error-event callbacks and the final sync all share the orderInfo
 * and productID fields, and every UI property change is marshalled back to the main thread.
 */
using CommonServiceLocator;
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.Activity.Enum;
using Module.Base.Activity.Model;
using Module.Base.Activity.Utilities;
using Module.Base.Activity.View.FeatureDisplay;
using Module.Base.Utilities;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using Project.Events;
using Resource.Utilities;
using Service.Android;
using Service.DllResSvrLibrary;
using Service.DllResSvrLibrary.Model;
using Service.DllResSvrLibrary.Resister;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;
using Utilities.Extensions;
using Utilities.TWeb;
using Utilities.WPF;
using Utilities.ThreadInvoke;
using Utilities.WPF.UI;
using Utilities.EncryptAndDecrypt;

namespace Module.Base.ViewModel.Limit
{
    /// <summary>
    /// Dialog view model with two panels. The limit panel is built from featureModel. The
    /// registration panel (IsShowReg) is built from ActivatedFeatureList and runs in two steps
    /// chosen by isVerify.
    /// </summary>
    public class MainLimitViewModel : DialogWindowBase
    {
        /// <summary>
        /// Register service resolved once in the constructor. Every activation request and its
        /// ErrorEvent go through this instance.
        /// </summary>
        private readonly IRegisterService httpResquest;

        /// <summary>
        /// Last result of ActivateFeature. It is read later by the binding callbacks (to set
        /// hasBindCode) and by the final sync step, so it must stay the list the current
        /// ActivatedFeatureList was built from.
        /// </summary>
        private List<OrderInfo> orderInfo;

        private string _titleTip;
        public string TitleTip
        {
            get { return _titleTip; }
            set { SetProperty(ref _titleTip, value); }
        }

        private bool _isShowReg;
        /// <summary>
        /// Shows or hides the registration panel. It is set by the activate command, by a
        /// multi-product verify, and cleared by cancel, done or a click outside the panel.
        /// </summary>
        public bool IsShowReg
        {
            get { return _isShowReg; }
            set { SetProperty(ref _isShowReg, value); }
        }
        private bool _IsEnableSelect;
        /// <summary>
        /// Turned off while a verify or bind request is in flight and turned back on in their
        /// completion callbacks.
        /// </summary>
        public bool IsEnableSelect
        {
            get { return _IsEnableSelect; }
            set { SetProperty(ref _IsEnableSelect, value); }
        }
        public DelegateCommand<MouseButtonEventArgs> MouseLeftDownCommand
        {
            get;
        }
        private Thickness _Thickness;
        public Thickness BMargin
        {
            get { return _Thickness; }
            set { SetProperty(ref _Thickness, value); }
        }
        /// <summary>
        /// Replaced with a new dictionary each time a feature list is built. The single-function
        /// list stores an empty list under the localized function name.
        /// </summary>
        private Dictionary<string, List<string>> _FeatureDic;
        public Dictionary<string, List<string>> FeatureDic
        {
            get { return _FeatureDic; }
            set { SetProperty(ref _FeatureDic, value); }
        }
        /// <summary>
        /// View that hosts the feature rows: SingleFeatureView for one function, AllFeatureView for
        /// the overview.
        /// </summary>
        private Control viewListContent;
        public Control ViewListContent
        {
            get { return viewListContent; }
            set { SetProperty(ref viewListContent, value); }
        }
        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        private string _Tip;
        public string Tip
        {
            get { return _Tip; }
            set { SetProperty(ref _Tip, value); }
        }


        private string _orderID;
        public string OrderID
        {
            get { return _orderID; }
            // Both Email and OrderID call onInfochange after a changed value, so editing either
            // input clears the previous error text.
            set { SetProperty(ref _orderID, value, onInfochange); }
        }

        private string _Email;
        public string Email
        {
            get { return _Email; }
            set { SetProperty(ref _Email, value, onInfochange); }
        }

        /// <summary>
        /// Any edit to the order inputs discards the last verify or bind error shown to the user.
        /// </summary>
        private void onInfochange()
        {
            Error = "";
        }
        /// <summary>
        /// Busy flag for a request in progress. Onverirfy returns at once while it is true, so a
        /// second click cannot start a parallel activation.
        /// </summary>
        private bool _isChecing;
        public bool isChecking
        {
            get { return _isChecing; }
            set { SetProperty(ref _isChecing, value); }
        }
        private bool _isPopupOpen;
        public bool isPopupOpen
        {
            get { return _isPopupOpen; }
            set { SetProperty(ref _isPopupOpen, value); }
        }

        private string _error;
        public string Error
        {
            get { return _error; }
            set { SetProperty(ref _error, value); }
        }
        /// <summary>
        /// Set by ActivateSuccess once a bind finishes without being a cancel. It is reset each
        /// time the dialog opens.
        /// </summary>
        private bool _isActivateSuccess;
        public bool IsActivateSuccess
        {
            get { return _isActivateSuccess; }
            set { SetProperty(ref _isActivateSuccess, value); }
        }

        /// <summary>
        /// Holds a UI element built by UITool rather than a string, so the view shows formatted,
        /// two-colour success text.
        /// </summary>
        private object _activateTip;
        public object ActivateTip
        {
            get { return _activateTip; }
            set { SetProperty(ref _activateTip, value); }
        }

        /// <summary>
        /// True when at least one entry in the activation list has no error, whether or not it is
        /// already bound.
        /// </summary>
        private bool _secondActivateEnabled;
        public bool SecondActivateEnabled
        {
            get { return _secondActivateEnabled; }
            set { SetProperty(ref _secondActivateEnabled, value); }
        }

        /// <summary>
        /// Rows of the limit panel. It is cleared in DialogOpened before either builder adds rows,
        /// so the buy-event subscriptions made after building only touch fresh rows.
        /// </summary>
        public ObservableCollection<FeatureModel> featureModel { get; } = new ObservableCollection<FeatureModel>();

        /// <summary>
        /// Products of the verified order, one entry per OrderInfo, with PrimaryID taken from
        /// OrderInfo.id. Binding and error handling look entries up by that ID.
        /// </summary>
        public ObservableCollection<FeatureModel> ActivatedFeatureList { get; } = new ObservableCollection<FeatureModel>();

        /// <summary>
        /// Parameters of the current dialog. OnGoPro temporarily changes FromPage and then restores
        /// it.
        /// </summary>
        private LimitPageMode _limitParameter;

        /// <summary>
        /// Creates all commands up front. The service is resolved here, so a missing
        /// IRegisterService registration fails when the dialog view model is constructed.
        /// </summary>
        public MainLimitViewModel()
        {
            httpResquest = ServiceLocator.Current.GetInstance<IRegisterService>();
            ActicateCommand = new DelegateCommand(Acticate);
            MouseLeftDownCommand = new DelegateCommand<MouseButtonEventArgs>(OnLeftMouseDown);
            BuyNowCommand = new DelegateCommand(OnBuy);
            VerifyCommand = new DelegateCommand(Onverirfy);
            ActivatCommand = new DelegateCommand(OnActivat);
            CancelCommand = new DelegateCommand(OnCancel);
            DoneCommand = new DelegateCommand(OnDone);
        }

        /// <summary>
        /// Resets the busy, selection and success flags before reading the parameters. This lets a
        /// reused instance start in the verify step with input enabled.
        /// </summary>
        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            isVerify = true;
            IsEnableSelect = true;
            isChecking = false;
            IsActivateSuccess = false;

            // The parameter must be read before CreateRevocerPanel, which branches on
            // _limitParameter.FunctionModel and reads IsOverCount and FromPage from it.
            _limitParameter = GetDialogParameterValue<LimitPageMode>(parameters, Project.Enums.Control.DialogWindowParameter.LimitPageMode);
            // Clearing first keeps rows from an earlier opening from piling up, because both
            // builders only append.
            featureModel.Clear();
            CreateRevocerPanel();

            //tracing - 
            SetTracingDevice();
            // Builds a key:value tracing payload from the tracing source constant, the software id
            // from URLManager, and the fixed type "other". Buy sends the same payload under a
            // different action.
            string start = "from:{0};swid:{1};type:{2}".Format(TracingUserAction.CD8, URLManager.Instance.URL_Swid, "other");
            TracingUserAction.Instance.SubmitAction(EventCategory.Limitation, EventAction.CD5, start);
        }

        public DelegateCommand ActicateCommand { get; set; }
        public DelegateCommand BuyNowCommand { get; set; }
        /// <summary>
        /// Handler of the activate button on the limit panel. It sends a tracing event labelled
        /// with the current module and opens the registration panel.
        /// </summary>
        private void Acticate()
        {
            // Label used when the current module matches no case. The home page sends an empty
            // label.
            string funcName = "HP";
            switch (CurrentModuleName)
            {
                case NavigationName.Module_DataRecovery: funcName = "Recover"; break;
                case NavigationName.Module_ExtractData: funcName = "Extract "; break;
                case NavigationName.Module_SystemRepair: funcName = "Repair"; break;
                case NavigationName.Module_OSUpgrade: funcName = "Reinstall"; break;
                case NavigationName.Module_FRPUnlock: funcName = "Unlock"; break;
                case NavigationName.Module_FRPBypass: funcName = "Bypass"; break;
                case NavigationName.Module_RemoveAd: funcName = "Clean"; break;
                case NavigationName.Module_DataManager:
                    switch (CurrentChildModuleName)
                    {
                        case NavigationName.Module_SpaceCleaner: funcName = "Manage"; break;
                        case NavigationName.Module_DataMover: funcName = "Mover"; break;
                        case NavigationName.Module_WhatsAppTransfer: funcName = "WhatsApp"; break;
                    }; funcName = "Manage"; break;
                case NavigationName.ModuleEntry_HomePage: funcName = ""; break;

            }
            // CF5 marks opening the registration panel. Onverirfy sends CF7 and OnActivat sends
            // CF6 with the same module labels.
            TracingUserAction.Instance.SubmitAction(EventCategory.Limitation, EventAction.CF5, funcName);
            IsShowReg = true;

        }

        /// <summary>
        /// The buy button passes no feature, so Buy sends a null expiry flag to the URL builder.
        /// </summary>
        private void OnBuy()
        {
            Buy();
        }

        /// <summary>
        /// Opens the purchase page. When a feature row is given, its status picks the expiry flag:
        /// OutOfPCLimit gives false, Expired gives true, and any other status (or no row) gives
        /// null.
        /// </summary>
        private void Buy(FeatureModel featureModel = null)
        {
            SetTracingDevice();
            string start = "from:{0};swid:{1};type:{2}".Format(TracingUserAction.CD8, URLManager.Instance.URL_Swid, "other");
            TracingUserAction.Instance.SubmitAction(EventCategory.Limitation, EventAction.CF8, start);
            // Tracing source is taken from FromPage before the URL is built. OnGoPro relies on
            // this by changing FromPage just before calling here.
            URLManager.SetTracing(_limitParameter.FromPage);
            bool? isExpire = null;
            if (featureModel != null)
            {
                if (featureModel.Status == FeatureStatus.OutOfPCLimit)
                {
                    isExpire = false;
                }
                else if (featureModel.Status == FeatureStatus.Expired)
                {
                    isExpire = true;
                }
            }
            // The URL depends on both the source page and the expiry flag worked out above.
            WebTool.OpenWebPage(URLManager.Instance.GetBuyURL(_limitParameter.FromPage, isExpire));
        }
        /// <summary>
        /// Closes the registration panel on a left click, unless the click started on one of the
        /// two borders named here. Clicks inside those areas leave the panel open.
        /// </summary>
        private void OnLeftMouseDown(MouseButtonEventArgs obj)
        {
            if (obj.OriginalSource is Border border)
            {
                if (border.Name == "b_Account" || border.Name == "b_Activated")
                {
                    return;
                }
            }
            // Clicks on any other element, including non-Border sources, hide the panel.
            IsShowReg = false;
        }
        /// <summary>
        /// 根據功能模塊獲取功能名稱
        /// </summary>
        /// <param name="functionModel"></param>
        /// <returns></returns>
        private string GetFunctionName(FunctionModel functionModel)
        {
            // Localized display name for a function, used as the FeatureDic key.
            // FunctionModel.None and any value without a case keep the empty string.
            string functionName = "";
            switch (functionModel)
            {
                case FunctionModel.Recover_Lost_Data:
                    functionName = GetResourceValue("Recover_Function");
                    break;
                case FunctionModel.Extract_Importtant_Data:
                    functionName = GetResourceValue("Extract_Function");
                    break;
                case FunctionModel.Repair_System_Problem:
                    functionName = GetResourceValue("Repair_Function");
                    break;
                case FunctionModel.Upgrade_OS:
                    functionName = GetResourceValue("Upgrade_Function");
                    break;
                case FunctionModel.Clear_System_Cache:
                    functionName = GetResourceValue("Clear_Function");
                    break;
                case FunctionModel.Remove_FRP_Lock:
                    functionName = GetResourceValue("Remove_Fcuntion");
                    break;
                case FunctionModel.Bypass_FRP_Lock:
                    functionName = GetResourceValue("ByPass_Function");
                    break;
                case FunctionModel.Manage_Device_Data:
                    functionName = GetResourceValue("ModuleEntry_DataManager_Title");
                    break;
            }
            return functionName;
        }

        /// <summary>
        /// Builds title, subtitle and the feature rows for the function named in the dialog
        /// parameters.
        /// </summary>
        private void CreateRevocerPanel()
        {
            CreateTitle();
            CreateTitleTip();

            // None means the dialog was opened without a specific function, so the overview of all
            // functions is shown instead of one function's rows.
            if (_limitParameter.FunctionModel == FunctionModel.None)
            {
                CreareAllLimitView();
            }
            else
            {
                // The singular tip is formatted with the fixed count 1 because only one function
                // is listed. The activation list later overwrites Tip with its own count.
                Tip = GetResourceValue("Activate_Title_Tip").Format(1);
                CeaateViewList(_limitParameter.FunctionModel);
            }
        }

        /// <summary>
        /// None and any unmatched value share the general limit title.
        /// </summary>
        private void CreateTitle()
        {
            switch (_limitParameter.FunctionModel)
            {
                case FunctionModel.Recover_Lost_Data:
                    Title = GetResourceValue("Harass_Recovery_Title");
                    break;
                case FunctionModel.Extract_Importtant_Data:
                    Title = GetResourceValue("Harass_Extract_Title");
                    break;
                case FunctionModel.Repair_System_Problem:
                    Title = GetResourceValue("Harass_Fix_Title");
                    break;
                case FunctionModel.Upgrade_OS:
                    Title = GetResourceValue("Harass_Reinstall_Title");
                    break;
                case FunctionModel.Clear_System_Cache:
                    Title = GetResourceValue("Harass_Clean_Title");
                    break;
                case FunctionModel.Remove_FRP_Lock:
                    Title = GetResourceValue("Harass_Unlock_Title");
                    break;
                case FunctionModel.Bypass_FRP_Lock:
                    Title = GetResourceValue("Harass_Bypass_Title");
                    break;
                case FunctionModel.Manage_Device_Data:
                    // The data manager title has a variant for when IsOverCount is set in the
                    // dialog parameters.
                    Title = GetResourceValue(_limitParameter.IsOverCount ? "Harass_Manager_PlusNumber_Title" : "Harass_Manager_Title");
                    break;
                case FunctionModel.None:
                default:
                    Title = GetResourceValue("DroidKit_Limit_Title");
                    break;
            }
        }

        /// <summary>
        /// Subtitle chosen the same way as the title, including the IsOverCount variant for the
        /// data manager.
        /// </summary>
        private void CreateTitleTip()
        {
            switch (_limitParameter.FunctionModel)
            {
                case FunctionModel.None:
                    TitleTip = GetResourceValue("DroidKit_Limit_Tip");
                    break;
                case FunctionModel.Recover_Lost_Data:
                    TitleTip = GetResourceValue("Harass_Recovery_Tip");
                    break;
                case FunctionModel.Extract_Importtant_Data:
                    TitleTip = GetResourceValue("Harass_Extract_Tip");
                    break;
                case FunctionModel.Repair_System_Problem:
                    TitleTip = GetResourceValue("Harass_Fix_Tip");
                    break;
                case FunctionModel.Upgrade_OS:
                    TitleTip = GetResourceValue("Harass_Reinstall_Tip");
                    break;
                case FunctionModel.Clear_System_Cache:
                    TitleTip = GetResourceValue("Harass_Clean_Tip");
                    break;
                case FunctionModel.Remove_FRP_Lock:
                    TitleTip = GetResourceValue("Harass_Unlock_Tip");
                    break;
                case FunctionModel.Bypass_FRP_Lock:
                    TitleTip = GetResourceValue("Harass_Bypass_Tip");
                    break;
                case FunctionModel.Manage_Device_Data:
                    TitleTip = GetResourceValue(_limitParameter.IsOverCount ? "Harass_Manager_PlusNumber_SubTitle" : "Harass_Manager_Tip");
                    break;
                default:
                    TitleTip = GetResourceValue("DroidKit_Limit_Tip");
                    break;
            }
        }


        /// <summary>
        /// Returns the stored used-times count for the function that has a free quota.
        /// </summary>
        private int GetFreeUsedTimes(FunctionModel functionModel)
        {
            // ReadUsedTimes returns a pair: Item1 belongs to OS upgrade and Item2 to cache
            // clearing.
            var times = ServiceLocator.Current.GetInstance<IRegisterService>().ReadUsedTimes();

            switch (functionModel)
            {
                case FunctionModel.Upgrade_OS:
                    return times.Item1;
                case FunctionModel.Clear_System_Cache:
                    return times.Item2;
            }

            // Any other function, including data management, falls back to the OS upgrade count.
            return times.Item1;
        }

        /// <summary>
        /// Fills featureModel with the rows of one function. isFree marks what works without a
        /// licence, and the limited rows of OS upgrade, cache clearing and data management also
        /// show a remaining-quota text.
        /// </summary>
        private void CeaateViewList(FunctionModel _functionModel)
        {
            BMargin = new Thickness(0, 0, 0, 34);
            ViewListContent = new SingleFeatureView();
            // A new dictionary is assigned so the view sees a property change and no key from an
            // earlier opening survives.
            FeatureDic = new Dictionary<string, List<string>>();

            List<string> expiredList = new List<string>();
            // GetFunctionName returns an empty string for None, but this builder only runs when
            // the function is not None.
            string key = GetFunctionName(_functionModel);

            // Each case appends rows in display order. Resource keys are numbered per function, so
            // adding a row means adding the next numbered resource.
            switch (_functionModel)
            {
                case FunctionModel.Recover_Lost_Data:
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function2"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function3"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function4"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function5"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function6"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function7"), isFree = false });
                    FeatureDic[key] = expiredList;
                    break;
                case FunctionModel.Extract_Importtant_Data:
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Extract_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Extract_Function2"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Extract_Function3"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Extract_Function4"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Extract_Function5"), isFree = false });

                    break;
                case FunctionModel.Repair_System_Problem:
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Repair_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Repair_Function2"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Repair_Function3"), isFree = false });

                    break;
                case FunctionModel.Upgrade_OS:
                    // The used count read here is turned into the displayed remaining-times text
                    // by FeatureNameTool.GetReminTimes.
                    var times = GetFreeUsedTimes(FunctionModel.Upgrade_OS);
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Upgrade_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Upgrade_Function2"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Upgrade_Function3"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminTimes(times) });

                    break;
                case FunctionModel.Clear_System_Cache:
                    var timesca = GetFreeUsedTimes(FunctionModel.Clear_System_Cache);
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Clear_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Clear_Function2"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Clear_Function3"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminTimes(timesca) });

                    break;
                case FunctionModel.Remove_FRP_Lock:
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Remove_Fcuntion1"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Remove_Fcuntion2"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Remove_Fcuntion3"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("Remove_Fcuntion4"), isFree = false });

                    break;
                case FunctionModel.Bypass_FRP_Lock:
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("ByPass_Function1"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("ByPass_Function2"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("ByPass_Function3"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("ByPass_Function4"), isFree = false });
                    break;
                case FunctionModel.Manage_Device_Data:
                    var manageTime = GetFreeUsedTimes(FunctionModel.Manage_Device_Data);
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip1"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip2"), isFree = true });
                    // The quota text for contacts and call logs is formatted with the current free
                    // count from TimeLimitService and the constant 50 as its two arguments.
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip3"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminCounts(TimeLimitService.Instance.GetFreeCount(LimitType.ContactNum)).Format(TimeLimitService.Instance.GetFreeCount(LimitType.ContactNum), 50) });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip4"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminCounts(TimeLimitService.Instance.GetFreeCount(LimitType.CallLog)).Format(TimeLimitService.Instance.GetFreeCount(LimitType.CallLog), 50) });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip5"), isFree = true });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip6"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip7"), isFree = false });
                    featureModel.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip8"), isFree = false });
                    break;

            }
            // Subscribes Buy to every row, so a row's buy action passes that row and its status
            // decides the expiry flag in the purchase URL.
            featureModel.ToList().ForEach(p =>
            {
                p.OnBuyEvent += Buy;
            });
            // Stores an empty list under the function's name. The list stays empty in this method.
            FeatureDic[key] = expiredList;
        }

        /// <summary>
        /// Overview mode: one row per function, built from the FunctionModel constructor, and then
        /// marked with the licence state read from the register service.
        /// </summary>
        private void CreareAllLimitView()
        {
            BMargin = new Thickness(0, 0, 0, 18);
            ViewListContent = new AllFeatureView();
            FeatureDic = new Dictionary<string, List<string>>();

            // The order of these eight Add calls is the order the rows appear in the overview.
            featureModel.Add(new FeatureModel(FunctionModel.Remove_FRP_Lock));
            featureModel.Add(new FeatureModel(FunctionModel.Bypass_FRP_Lock));
            featureModel.Add(new FeatureModel(FunctionModel.Recover_Lost_Data));
            featureModel.Add(new FeatureModel(FunctionModel.Repair_System_Problem));
            featureModel.Add(new FeatureModel(FunctionModel.Extract_Importtant_Data));
            featureModel.Add(new FeatureModel(FunctionModel.Manage_Device_Data));
            featureModel.Add(new FeatureModel(FunctionModel.Upgrade_OS));
            featureModel.Add(new FeatureModel(FunctionModel.Clear_System_Cache));
            // Overview rows go through OnGoPro instead of Buy, so the tracing source of the
            // purchase page names the row's function.
            featureModel.ToList().ForEach(p =>
            {
                p.OnBuyEvent += OnGoPro;
            });

            // Must run after the rows exist, because it matches licensed products to rows by
            // feature name.
            UpdateActivateStatus();
        }

        /// <summary>
        /// Buys a licence for the clicked overview row. For a row that is not Available, FromPage
        /// is switched to the activation page type of that row's function just for this purchase.
        /// </summary>
        private void OnGoPro(FeatureModel obj)
        {
            // Keeps the caller's source page so the override below is undone after the purchase
            // page has opened.
            var fromPage = _limitParameter.FromPage;
            // Available rows keep the original source page. FunctionModel values without a case
            // also leave it unchanged.
            if (obj.Status != FeatureStatus.Available)
            {
                switch (obj.FunctionModel)
                {
                    case FunctionModel.Recover_Lost_Data:
                        _limitParameter.FromPage = PageType.Activate_Recovery;
                        break;
                    case FunctionModel.Extract_Importtant_Data:
                        _limitParameter.FromPage = PageType.Activate_Extract;
                        break;
                    case FunctionModel.Repair_System_Problem:
                        _limitParameter.FromPage = PageType.Activate_Fix;
                        break;
                    case FunctionModel.Upgrade_OS:
                        _limitParameter.FromPage = PageType.Activate_Reinstall;
                        break;
                    case FunctionModel.Clear_System_Cache:
                        _limitParameter.FromPage = PageType.Activate_Clean;
                        break;
                    case FunctionModel.Remove_FRP_Lock:
                        _limitParameter.FromPage = PageType.Activate_Remove;
                        break;
                    case FunctionModel.Bypass_FRP_Lock:
                        _limitParameter.FromPage = PageType.Activate_Bypass;
                        break;
                    case FunctionModel.Manage_Device_Data:
                        _limitParameter.FromPage = PageType.Activate_Manager;
                        break;
                }
            }


            // Buy reads the overridden FromPage both for tracing and for the purchase URL.
            Buy(obj);
            // Restoring here keeps later buy clicks and other readers of _limitParameter from
            // seeing another row's page type.
            _limitParameter.FromPage = fromPage;
        }

        /// <summary>
        /// Marks overview rows whose product is licensed and tells other parts of the app, through
        /// FeatureActivatedEvent, which features are active.
        /// </summary>
        private void UpdateActivateStatus()
        {
            // A product counts as active when its LimitStr is null or empty. Any limit text means
            // it is restricted.
            List<CurrentExpiredFeature> list = ServiceLocator.Current.GetInstance<IRegisterService>().GetAllProduct();
            // Null-conditional call: with no product list, no row is marked.
            list?.ForEach(p =>
            {
                FeatureModel featureModel = this.featureModel.FirstOrDefault(j => j.Feature == p.FeatureName);
                if (featureModel != null && string.IsNullOrEmpty(p.LimitStr))
                {
                    featureModel.isActivity = true;
                }
            });

            // The event is published even when the list is null; in that case no feature names are
            // added to it.
            FeatureActivatedInfo info = new FeatureActivatedInfo();

            if(list != null)
            {
                list.ForEach(p =>
                {
                    if (string.IsNullOrEmpty(p.LimitStr))
                    {
                        info.Features.Add(p.FeatureName);
                    }
                });
            }
            // Called again after each bind, so subscribers get the refreshed set of active
            // features.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<FeatureActivatedEvent>().Publish(info);
        }

        public DelegateCommand VerifyCommand { get; set; }
        public DelegateCommand ActivatCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand DoneCommand { get; set; }

        private bool _isVerify = true;
        /// <summary>
        /// True for the first step (enter email and order ID, verify). It becomes false when the
        /// order holds several products and the user must pick which ones to bind.
        /// </summary>
        public bool isVerify
        {
            get { return _isVerify; }
            set { SetProperty(ref _isVerify, value); }
        }

        /// <summary>
        /// Verifies an order. It checks the inputs and connectivity on the UI thread, calls
        /// ActivateFeature on a worker thread, then branches on how many OrderInfo entries came
        /// back.
        /// </summary>
        private void Onverirfy()
        {
            // The old error is cleared before the busy check, so a repeated click during a request
            // also clears the message.
            Error = "";
            // Stops a second verify while one is in flight. The flag is only reset in the
            // completion callback below.
            if (isChecking) { return; }
            string funcName = "HP";
            switch (CurrentModuleName)
            {
                case NavigationName.Module_DataRecovery: funcName = "Recover"; break;
                case NavigationName.Module_ExtractData: funcName = "Extract "; break;
                case NavigationName.Module_SystemRepair: funcName = "Repair"; break;
                case NavigationName.Module_OSUpgrade: funcName = "Reinstall"; break;
                case NavigationName.Module_FRPUnlock: funcName = "Unlock"; break;
                case NavigationName.Module_FRPBypass: funcName = "Bypass"; break;
                case NavigationName.Module_RemoveAd: funcName = "Clean"; break;
                case NavigationName.Module_DataManager:
                    switch (CurrentChildModuleName)
                    {
                        case NavigationName.Module_SpaceCleaner: funcName = "Manage"; break;
                        case NavigationName.Module_DataMover: funcName = "Mover"; break;
                        case NavigationName.Module_WhatsAppTransfer: funcName = "WhatsApp"; break;
                    }; funcName = "Manage"; break;
                case NavigationName.ModuleEntry_HomePage: funcName = ""; break;

            }
            TracingUserAction.Instance.SubmitAction(EventCategory.Limitation, EventAction.CF7, funcName);
            // Email is checked before the order ID, so with both empty only the account
            // placeholder error is shown.
            if (String.IsNullOrEmpty(Email))
            {
                Error = GetResourceValue("Active_PlaceHolder_Account");
                return;
            }
            if (String.IsNullOrEmpty(OrderID))
            {
                Error = GetResourceValue("Active_PlaceHolder_Code");
                return;
            }

            // No request is made without a connection, and the busy flags are not set for that
            // early return.
            if (!RegisterTools.GetInstence().VerifyInternetConnected())
            {
                Error = GetResourceValue("activate_error_disinternet");
                return;
            }

            // Set before the worker starts, so clicks are blocked from here until the completion
            // callback resets them.
            isChecking = true;
            IsEnableSelect = false;


            SetTracingDevice();
            // The third argument is null and the fourth is a completion callback, which resets the
            // busy flags.
            FunctionInvoke.InvokeByThread(() =>
            {
                // Subscribed before the request so any ErrorEvent raised during ActivateFeature
                // reaches the handler. The handler unsubscribes itself, and the completion
                // callback removes it again, which C# treats as a no-op when it is already gone.
                httpResquest.ErrorEvent += HttpResquest_ErrorEvent;
                // Both inputs are trimmed here and again in the sync call, so stray spaces around
                // pasted values do not cause a failed lookup.
                orderInfo = httpResquest.ActivateFeature(Email.Trim(), OrderID.Trim());
                SetTracingDevice();
                // Tracing records success as at least one product returned.
                TracingUserAction.Instance.SubmitAction(EventCategory.Limitation, EventAction.CD7, "Email:" + Email + ",Result:" + (orderInfo.Count > 0 ? "True" : "False"));
                // Result handling changes bound properties and collections, so it runs on the main
                // thread.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    //订单激活
                    if (orderInfo.Count == 1)
                    {
                        // A one-product order whose entry carries "expire" or "bind" only shows an
                        // error. Otherwise it goes straight to binding, with no selection step.
                        if ("expire".Equals(orderInfo.FirstOrDefault().error))
                        {
                            Error = GetResourceValue("Activate_Expired");
                        }
                        else if ("bind".Equals(orderInfo.FirstOrDefault().error))
                        {
                            Error = GetResourceValue("Activate_Morethan");
                        }
                        else
                        {
                            // The list is built first because ActivatSingleProduct looks up its
                            // entries by PrimaryID.
                            CreateActivatedFeatureView(orderInfo);
                            // Passes every entry. ActivatSingleProduct drops the ones already
                            // active before binding.
                            ActivatSingleProduct(ActivatedFeatureList.ToList());
                        }
                    }
                    //verifykey 多功能key验证
                    else if (orderInfo.Count > 1)
                    {
                        // Several products: the dialog switches to the selection step and waits
                        // for OnActivat instead of binding right away.
                        isVerify = false;
                        IsShowReg = true;
                        CreateActivatedFeatureView(orderInfo);
                    }
                    else
                    {
                        // An empty result keeps any message the error handler already set and only
                        // shows the generic feature error when nothing else explains the failure.
                        if (String.IsNullOrEmpty(Error))
                        {
                            Error = GetResourceValue("feature_error").Format("DroidKit");
                        }
                    }
                });
            }, "Activate_Thread", null, (final) =>
            {
                // The order is synced in the background after the verify, using the same trimmed
                // inputs and the orderInfo just received.
                FunctionInvoke.InvokeByTaskFactory(() =>
                {
                    httpResquest.SyncSingleOrder(orderInfo, Email.Trim(), OrderID.Trim());

                });
                // Removes the handler in case no error was raised, so a later request does not run
                // it twice.
                httpResquest.ErrorEvent -= HttpResquest_ErrorEvent;
                isChecking = false;
                IsEnableSelect = true;
            });
        }

        /// <summary>
        /// Handles a failed request from the register service, for both verify and bind. An empty
        /// Result is shown as a connection error; any other Result is shown as is.
        /// </summary>
        private void HttpResquest_ErrorEvent(VerifyResult obj)
        {
            SetTracingDevice();
            TracingUserAction.Instance.SubmitAction(EventCategory.Limitation, EventAction.CD7, "Email:" + Email + ",Result: False");
            // Unsubscribes itself so one request reports its error once, even if the service
            // raises the event again.
            httpResquest.ErrorEvent -= HttpResquest_ErrorEvent;
            if (String.IsNullOrEmpty(obj.Result))
            {
                Error = GetResourceValue("activate_error_disinternet");
            }
            else
            {
                // productID holds the IDs of the last bind attempt and stays null until
                // ActivatSingleProduct has run, so a verify error does not mark any entry.
                if (productID != null)
                {
                    ActivatedFeatureList.ToList().ForEach(i =>
                    {
                        if (productID.Contains(i.PrimaryID))
                        {
                            i.isRequesError = true;
                            i.RequestErrorStr = obj.Result;
                        }
                    });
                }
                // The server text is also shown as the dialog-wide error, next to the per-entry
                // marks set above.
                Error = obj.Result;
            }
        }

        /// <summary>
        /// Closes the registration panel and goes back to the verify step. Entries already marked
        /// active are passed on with isCancel set, so the sync still runs but no success message is
        /// shown.
        /// </summary>
        private void OnCancel()
        {
            IsShowReg = false;
            isVerify = true;

            // Only entries flagged isActivity are passed on.
            var newSelected = ActivatedFeatureList.Where(j => j.isActivity).ToList();
            if (newSelected.Count == 0) return;

            // ActivatSingleProduct excludes active entries from productID, so with this selection
            // its worker returns before calling BindFeature.
            ActivatSingleProduct(newSelected, true);
        }
        /// <summary>
        /// Second-step handler: binds the products the user selected, together with those already
        /// active.
        /// </summary>
        private void OnActivat()
        {
            string funcName = "HP";
            switch (CurrentModuleName)
            {
                case NavigationName.Module_DataRecovery: funcName = "Recover"; break;
                case NavigationName.Module_ExtractData: funcName = "Extract "; break;
                case NavigationName.Module_SystemRepair: funcName = "Repair"; break;
                case NavigationName.Module_OSUpgrade: funcName = "Reinstall"; break;
                case NavigationName.Module_FRPUnlock: funcName = "Unlock"; break;
                case NavigationName.Module_FRPBypass: funcName = "Bypass"; break;
                case NavigationName.Module_RemoveAd: funcName = "Clean"; break;
                case NavigationName.Module_DataManager:
                    switch (CurrentChildModuleName)
                    {
                        case NavigationName.Module_SpaceCleaner: funcName = "Manage"; break;
                        case NavigationName.Module_DataMover: funcName = "Mover"; break;
                        case NavigationName.Module_WhatsAppTransfer: funcName = "WhatsApp"; break;
                    }; funcName = "Manage"; break;
                case NavigationName.ModuleEntry_HomePage: funcName = ""; break;

            }
            TracingUserAction.Instance.SubmitAction(EventCategory.Limitation, EventAction.CF6, funcName);
            // Selection is locked for the bind. An empty selection returns before the bind, and
            // the completion callback is what turns selection back on.
            IsEnableSelect = false;
            // Active entries are included so ActivateSuccess can list them. ActivatSingleProduct
            // still filters them out of the bind request.
            var newSelected = ActivatedFeatureList.Where(j => j.IsSelected || j.isActivity).ToList();
            if (newSelected.Count == 0) return;

            ActivatSingleProduct(newSelected);
        }

        /// <summary>
        /// IDs sent in the current bind request. BindFeature receives it by ref and may replace it.
        /// The error handler and the result loop below read the value that is left.
        /// </summary>
        List<int> productID;

        /// <summary>
        /// Binds the given products on a worker thread, updates each entry from the per-product
        /// result, then syncs the registration and refreshes the licence state in the background.
        /// isCancel only suppresses the success message.
        /// </summary>
        private void ActivatSingleProduct(List<FeatureModel> SelectProduct, bool isCancel = false)
        {
            // Only entries not yet active are sent. For example, a selection of IDs 5 (active) and
            // 7 (inactive) gives productID = [7].
            productID = SelectProduct.Where(J => !J.isActivity).Select(j => j.PrimaryID).ToList();
            isChecking = true;
            IsEnableSelect = false;
            // The thread is named with an empty string here, unlike the verify thread.
            FunctionInvoke.InvokeByThread(() =>
            {
                // With nothing left to bind, the worker ends without subscribing to ErrorEvent or
                // calling the service.
                if (!productID.Any())
                {
                    return;
                }
                // Subscribed before the call so a failure inside BindFeature marks the entries
                // listed in productID.
                httpResquest.ErrorEvent += HttpResquest_ErrorEvent;
                // Passed by ref: after the call, productID holds whatever list BindFeature left in
                // it, and the loop below uses that list.
                List<ProductConifginfo> result = httpResquest.BindFeature(Email, OrderID, ref productID);
                // Entries are bound UI data, so their status is updated on the main thread.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    bool isToolKit = false;
                    // Null results are skipped. Every non-null result needs a matching entry with
                    // the same PrimaryID, because the lookup result is used without a check.
                    result.ForEach(i =>
                    {
                        if (i != null)
                        {
                            // Products are matched by PrimaryID, which CreateActivatedFeatureView
                            // copied from OrderInfo.id.
                            FeatureModel featureModel = ActivatedFeatureList.FirstOrDefault(j => j.PrimaryID == i.productID);
                            // An empty Limit means the bind succeeded. Any Limit text marks the
                            // entry as failed.
                            featureModel.isActivity = String.IsNullOrEmpty(i.Limit);
                            featureModel.isError = !String.IsNullOrEmpty(i.Limit);
                            #region 更新显示状态
                            // Display name of the product for the error messages, resolved from
                            // the feature code returned in the result.
                            var notsupport = FeatureNameTool.GetName(i.CurrentFeatrue, FeatureEnun.feature, ref isToolKit);
                            featureModel.StateStr = GetResourceValue("Activate_Actvited");
                            // The state text is set to activated first and then kept alongside a
                            // request error when Limit names a problem. "expire" and "bind" get
                            // their own messages and other text gets the generic one.
                            if ("expire".Equals(i.Limit))
                            {
                                featureModel.RequestErrorStr = GetResourceValue("feature_expire").Format(notsupport);
                                featureModel.isRequesError = true;
                            }
                            else if ("bind".Equals(i.Limit))
                            {
                                featureModel.RequestErrorStr = GetResourceValue("feature_bind").Format(notsupport);
                                featureModel.isRequesError = true;
                            }
                            else if (!String.IsNullOrEmpty(i.Limit))
                            {
                                featureModel.isRequesError = true;
                                featureModel.RequestErrorStr = GetResourceValue("feature_error").Format(notsupport);
                            }
                            #endregion

                            #region
                            // On success the matching OrderInfo is flagged as bound, so rebuilding
                            // the list from orderInfo would show this product as activated.
                            if (string.IsNullOrEmpty(i.Limit))
                            {
                                orderInfo.Where(j => j.id == i.productID).FirstOrDefault().hasBindCode = "true";
                            }
                            #endregion

                        }
                    });

                    // Every ID still in productID after the call is treated as active, even
                    // without a result entry. Active entries without an error are selected so
                    // ActivateSuccess lists them.
                    ActivatedFeatureList.ToList().ForEach(i =>
                    {
                        if (productID.Any(p => p == i.PrimaryID))
                        {
                            i.isActivity = true;
                        }
                        if (!i.isError && i.isActivity)
                        {
                            i.IsSelected = true;
                        }
                    });

                    // Passes isActivity as the ordering key to the collection's Desc extension.
                    ActivatedFeatureList.Desc(j => j.isActivity);
                });
            }, "", null, (result) =>
            {
                // Runs even when the worker returned early. Register sync, quota resets and the
                // status refresh happen off the UI thread; only the property updates go back to
                // the main thread.
                FunctionInvoke.InvokeByTaskFactory(() =>
                {
                    // Selection is re-enabled here, while isChecking stays true until the
                    // main-thread refresh below.
                    httpResquest.SyncRegisterInfo();
                    IsEnableSelect = true;
                    // Walks every OrderInfo of the verified order, not only the ones bound just
                    // now. Each listed feature code resets its own counters.
                    foreach (OrderInfo obj in orderInfo)
                    {
                        // This code resets both the contact and call-log counts to
                        // TimeLimitService.DefaultLimitCount.
                        if (obj.feature.Contains("35-008"))
                        {
                            TimeLimitService.Instance.SetUsedCount(LimitType.ContactNum, TimeLimitService.Instance.DefaultLimitCount, false);
                            TimeLimitService.Instance.SetUsedCount(LimitType.CallLog, TimeLimitService.Instance.DefaultLimitCount, true);
                        }
                        var registerService = ServiceLocator.Current.GetInstance<IRegisterService>();
                        if (obj.feature.Contains("35-006"))
                        {
                            registerService.UpdateUsedTimes("upgradeos", 3);
                        }

                        if (obj.feature.Contains("35-007"))
                        {
                            registerService.UpdateUsedTimes("clean", 3);
                        }
                    }
                    // UpdateActivateStatus publishes FeatureActivatedEvent and changes bound
                    // state, so it is moved to the main thread.
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        UpdateActivateStatus();
                        isChecking = false;
                    });
                    // Cancel skips the success view; OnActivat and the single-product verify path
                    // show it.
                    if (!isCancel)
                    {
                        ActivateSuccess();
                    }

                });
            }
            );
        }

        /// <summary>
        /// Rebuilds ActivatedFeatureList from the verified order. Each OrderInfo becomes one entry
        /// with name, icon, status and buy handler, and the list is then regrouped so entries still
        /// to bind come first.
        /// </summary>
        private void CreateActivatedFeatureView(List<OrderInfo> orderInfo)
        {
            // Cleared first because the list is rebuilt from the full order each time a verify
            // succeeds.
            ActivatedFeatureList.Clear();
            orderInfo.ForEach(i =>
            {
                FeatureModel FModel = new FeatureModel();
                string backend = "";
                // Only plain features use their first code for name, icon and function. Toolkit
                // kinds keep an empty code, and their names come from the feature type.
                if (i.limitFeature == "feature")
                {
                    backend = i.feature[0];
                }
                bool isToolkit = false;

                FModel.PrimaryID = i.id;
                // ProductID combines the email, order ID and product id, encrypted with AESManage.
                // The same product gets a different value under another account or order.
                FModel.ProductID = AESManage.AESEncrypt(Email + OrderID + i.id.ToString(), false);

                // limitFeature "fullToolkit" and "Toolkit" choose the toolkit kinds; any other
                // value is handled as a single feature.
                FeatureEnun featureEnun = FeatureEnun.feature;
                if (i.limitFeature == "fullToolkit")
                {
                    featureEnun = FeatureEnun.fullToolkit;
                }
                else if (i.limitFeature == "Toolkit")
                {
                    featureEnun = FeatureEnun.Toolkit;
                }
                // GetName also sets isToolkit through ref, and that result decides the branch
                // below.
                FModel.FeatureName = FeatureNameTool.GetName(backend, featureEnun, ref isToolkit);
                FModel.StateStr = GetResourceValue("Activate_CanActicate");
                FModel.isToolKit = isToolkit;

                // Toolkit entries list the name of every feature code in the order, and they have
                // no single FunctionModel.
                if (isToolkit)
                {
                    FModel.FeatureList.Clear();
                    i.feature.ForEach(p =>
                    {
                        string feaName = FeatureNameTool.GetName(p, FeatureEnun.feature, ref isToolkit);
                        FModel.FeatureList.Add(feaName);
                    });
                }
                else
                {
                    // A single feature keeps its function so a buy from this entry can pick the
                    // matching activation page in OnGoPro.
                    FModel.FunctionModel = FeatureNameTool.GetModelFromCode(backend);
                }


                // hasBindCode is the string "true" either as received or after a successful bind
                // in ActivatSingleProduct. Only that exact text counts as already bound.
                if (i.hasBindCode == "true")
                {
                    FModel.isActivity = true;
                    FModel.Status = FeatureStatus.Available;
                    FModel.StateStr = GetResourceValue("Activate_Actvited");

                }
                else
                {
                    FModel.isActivity = false;
                }
                // Any non-empty error text marks the entry as failed. Only "expire" and "bind"
                // below also change its status and icon.
                if (String.IsNullOrEmpty(i.error))
                {
                    FModel.isError = false;
                }
                else
                {
                    FModel.isError = true;
                }

                // Icon name is built before the error checks because those checks append a suffix
                // to it.
                string iconName = FeatureNameTool.GetFeatureIcon(backend, featureEnun);

                // Checked as substrings with "expire" first, so an error containing both words is
                // treated as expired.
                if (FModel.isError && i.error.Contains("expire"))
                {
                    iconName += "_Disabled";
                    FModel.Status = FeatureStatus.Expired;
                    FModel.StateStr = GetResourceValue("Activate_Expired");
                }
                else if (FModel.isError && i.error.Contains("bind"))
                {
                    iconName += "_Disabled";
                    FModel.Status = FeatureStatus.OutOfPCLimit;
                    FModel.StateStr = GetResourceValue("Activate_Morethan");
                }
                // Resolves the final icon name. Failed entries use the disabled variant.
                FModel.FeatureIcon = GetImageSourceValue(iconName);

                ActivatedFeatureList.Add(FModel);
            });

            // Non-error entries are counted and pre-selected. Error entries instead get a buy
            // handler that routes to OnGoPro, so the user can renew or extend them.
            int availableCount = 0;
            ActivatedFeatureList.ToList().ForEach(i =>
            {
                if (!i.isError) { availableCount++; i.IsSelected = true; } else
                {
                    i.OnBuyEvent += (e) =>
                     {
                         OnGoPro(e);
                     };
                }

            });

            // For example, an order with three products where one has expired gives a tip
            // formatted with 2.
            Tip = GetResourceValue("Activate_Title_Tips").Format(availableCount);

            // Passes isError as the ordering key to Desc before the groups below are moved.
            ActivatedFeatureList.Desc(j => j.isError);

            // Despite its name, expireList holds entries that are neither bound nor failed,
            // meaning the ones still to activate.
            var expireList = ActivatedFeatureList.Where(j => !j.isActivity && !j.isError).ToList();
            var expArelyList = ActivatedFeatureList.Where(j => j.Status == FeatureStatus.Expired).ToList();
            var exceordedList = ActivatedFeatureList.Where(j => j.Status == FeatureStatus.OutOfPCLimit).ToList();

            var newActivateList = ActivatedFeatureList.Where(j => !j.isError && j.isActivity).ToList();
            // The two groups together cover every entry without an error, so the second-step
            // button is enabled when any such entry exists.
            SecondActivateEnabled = expireList.Count + newActivateList.Count > 0;
            // Each loop moves its group to the top one entry at a time, which reverses the group's
            // order. The group moved last ends up first: for groups [A,B] then [C], the result
            // begins C, B, A.
            newActivateList.ForEach(i =>
            {
                ActivatedFeatureList.Remove(i);
                ActivatedFeatureList.Insert(0, i);
            });
            exceordedList.ForEach(i =>
            {
                ActivatedFeatureList.Remove(i);
                ActivatedFeatureList.Insert(0, i);
            });
            expArelyList.ForEach(i =>
            {
                ActivatedFeatureList.Remove(i);
                ActivatedFeatureList.Insert(0, i);
            });
            // Moved last, so entries still to activate appear above expired, over-limit and
            // already bound ones.
            expireList.ForEach(i =>
            {
                ActivatedFeatureList.Remove(i);
                ActivatedFeatureList.Insert(0, i);
            });
        }

        /// <summary>
        /// Shows the success state and builds the message from the selected entries. The number in
        /// the resource key picks the text variant.
        /// </summary>
        private void ActivateSuccess()
        {
            IsActivateSuccess = true;
            var resultFea = ActivatedFeatureList.Where(j => j.IsSelected).ToList();
            // Variant 3 is used for none or several selected entries. A single entry uses 1 if it
            // is a toolkit, otherwise 2.
            int temp = 3;
            string features = "";
            string Comma = ", ";
            // Chinese and Taiwanese use an ideographic enumeration comma instead of a comma and a
            // space.
            var lantype = LanguageSwitchTool.Instance.GetLanguageType();
            if (lantype == LanguageType.Chinese || lantype == LanguageType.Taiwanese)
            {
                Comma = "、";
            }
            // Names are joined with the separator, except for the entry whose name equals the last
            // one. For example, A, B and C give "A, B, C".
            if (resultFea.Count > 1)
            {
                string last = resultFea.LastOrDefault().FeatureName;
                foreach (FeatureModel p in resultFea)
                {
                    if (p.FeatureName != last)
                    {
                        features += p.FeatureName + Comma;
                    }
                    else
                    {
                        features += p.FeatureName;
                    }
                }
            }
            else if (resultFea.Count != 0)
            {
                // A single selection picks the variant by toolkit type and uses its name alone.
                temp = resultFea.FirstOrDefault().isToolKit ? 1 : 2;
                features = resultFea.FirstOrDefault().FeatureName;
            }

            // Can be called from the background completion task, so the text block is built on the
            // main thread.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                ActivateTip = UITool.CreateColorTextBlock(GetResourceValue($"Activate_Success_Tip{temp}"), GetBrushValue("Brush_Foreground_Normal"), GetBrushValue("Brush_Foreground_HightLight"), "{0}", features);
            });
        }

        /// <summary>
        /// Closes the dialog and returns true to the caller after a successful activation.
        /// </summary>
        private void OnDone()
        {
            IsShowReg = false;
            // The panel is hidden first so it does not stay open if the dialog instance is reused.
            CloseDialog(true);
        }
    }
}
