/*
 * Defines the property-change-raising models behind the feature lists and expired-product rows.
 * BaseFeature holds shared selection, activation, error and free flags, all raised through
 * SetProperty. FeatureModel extends it. When built from a FunctionModel, it reads used and free
 * counts, sets its feature code and localized title, and fills featureModels with child rows whose
 * isFree flag and optional remaining-count text drive the list. ExpiredProductModel turns its
 * FeatureCode into a purchase page or opens a replace dialog, and FeatureModel forwards its get
 * command to OnBuyEvent subscribers. LimitPageMode and VerifyModel are plain property bags.
 */
using Service.DllResSvrLibrary;
using Module.Base.Activity.Enum;
using Module.Base.Activity.Utilities;
using Module.Base.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Module.Base.ViewModel;
using Prism.Commands;
using Project.Enums.Control;
using CommonServiceLocator;
using Utilities.Extensions;

namespace Module.Base.Activity.Model
{
    /// <summary>
    /// Each setter goes through SetProperty, so bound views are notified of changes; PrimaryID and
    /// ProductID are plain auto-properties and raise no notification.
    /// </summary>
    public class BaseFeature : ModelBase
    {
        private bool _isSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool isSelected { get { return _isSelected; } set { SetProperty(ref _isSelected, value); } }

        private bool _isActivity;
        public bool isActivity { get { return _isActivity; } set { SetProperty(ref _isActivity, value); } }

        /// <summary>
        /// FeatureList starts as an empty list, not null; assigning a new list raises a change, but
        /// adding items to the existing list does not.
        /// </summary>
        private List<string> _FeatureList = new List<string>();
        public List<string> FeatureList { get { return _FeatureList; } set { SetProperty(ref _FeatureList, value); } }
       
        public int PrimaryID { get;set; }
        public string ProductID { get; set; }

        private bool _isToolKit;
        public bool isToolKit {  get { return _isToolKit; } set { SetProperty(ref _isToolKit, value); } }

        private bool _isError;
        public bool isError { get { return _isError; } set { SetProperty(ref _isError, value); } }

        private bool _isFree;
        /// <summary>
        /// 免费
        /// </summary>
        public bool isFree { get { return _isFree; } set { SetProperty(ref _isFree, value); } }

        private ImageSource _ImgState;
        /// <summary>
        /// 状态图标
        /// </summary>
        public ImageSource ImgState { get { return _ImgState; } set { SetProperty(ref _ImgState, value); } }
    }


    /// <summary>
    /// Row model for an expired product: both commands act on this instance's FeatureCode and
    /// ProductID, not on the command argument.
    /// </summary>
    public class ExpiredProductModel : ViewModelBase
    {
        public DelegateCommand<object> ToGetCommand { get; set; }
        public DelegateCommand<object> ReplaceCommand { get; set; }
        public ExpiredProductModel()
        {
            ToGetCommand = new DelegateCommand<object>(OnGet);
            ReplaceCommand = new DelegateCommand<object>(Replace);
        }

        /// <summary>
        /// The argument is only checked for null. The dialog receives this instance's (FeatureCode,
        /// ProductID) tuple under the ExpiredProduct key, and that parameter is added before
        /// Optionsmanagement_panel is opened.
        /// </summary>
        private void Replace(object arg)
        {
            if (arg != null)
            {
                this.AddDialogWindowParameter(DialogWindowParameter.ExpiredProduct, (FeatureCode, ProductID));
                this.OpenDialogWindow(DialogWindowName.Optionsmanagement_panel, "", true);
            }
            else
            {
                // A null argument only writes a trace error; no dialog opens.
                System.Diagnostics.Trace.TraceError("Replace parameter is Null");
            }

        }



        /// <summary>
        /// Picks the purchase page from FeatureCode: each of the eight codes has its own locked
        /// page type, and any other value, null included, keeps Activate. For example, FeatureCode
        /// "35-006" selects ReinstallOS_Lock, and "99-000" stays on Activate.
        /// </summary>
        private void OnGet(object arg)
        {
            //切过来页面的对应重新购买界面
            Module.Base.Utilities.PageType p = Module.Base.Utilities.PageType.Activate;

            if ("35-004" == this.FeatureCode)
            {
                p = Module.Base.Utilities.PageType.Recovery_Lock;
            }
            else if ("35-005" == this.FeatureCode)
            {
                p = Module.Base.Utilities.PageType.Extract_Lock;
            }
            else if ("35-002" == this.FeatureCode)
            {
                p = Module.Base.Utilities.PageType.Fix_Lock;
            }
            else if ("35-006" == this.FeatureCode)
            {
                p = Module.Base.Utilities.PageType.ReinstallOS_Lock;
            }
            else if ("35-007" == this.FeatureCode)
            {
                p = Module.Base.Utilities.PageType.CleanSystem_Lock;
            }
            else if ("35-003" == this.FeatureCode)
            {
                p = Module.Base.Utilities.PageType.ByPass_Lock;
            }
            else if ("35-008" == this.FeatureCode)
            {
                p = Module.Base.Utilities.PageType.DeviceManage_Lock;
            }
            else if ("35-001" == this.FeatureCode)
            {
                p = Module.Base.Utilities.PageType.Remove_Lock;
            }
            // Tracing is set for the chosen page before the buy URL for that same page is built
            // and opened with WebTool.
            Module.Base.Utilities.URLManager.SetTracing(p);
            global::Utilities.TWeb.WebTool.OpenWebPage(Module.Base.Utilities.URLManager.Instance.GetBuyURL(p, true));

        }


        /// <summary>
        /// _FeatureName backs FeatureName; FeatureCode is a plain auto-property, so changing it
        /// raises no notification, but both commands read its current value on each call.
        /// </summary>
        private string _FeatureName;
        public string FeatureCode { get; set; }
        public string FeatureName { get { return _FeatureName; } set { SetProperty(ref _FeatureName, value); } }

        private int _ProductID;
        public int ProductID { get { return _ProductID; } set { SetProperty(ref _ProductID, value); } }
        /// <summary>
        /// OrderID's backing field _OrderID is declared further down with the other fields.
        /// </summary>
        public string OrderID { get { return _OrderID; } set { SetProperty(ref _OrderID, value); } }

        private string _LimitStr;
        /// <summary>
        /// 到期时间字符串
        /// </summary>
        public string LimitStr { get { return _LimitStr; } set { SetProperty(ref _LimitStr, value); } }
        private string _OrderID;
        private bool _isExitsOtherOrder;
        public bool isExitsOtherOrder { get { return _isExitsOtherOrder; } set { SetProperty(ref _isExitsOtherOrder, value); } }
    }

    /// <summary>
    /// 功能model
    /// </summary>
    public class FeatureModel : BaseFeature
    {
        /// <summary>
        /// Raised by TogetCommand with the command argument cast to FeatureModel; subscribers
        /// receive null when the argument is not a FeatureModel.
        /// </summary>
        public event Action<FeatureModel> OnBuyEvent;

        /// <summary>
        /// Set by the FunctionModel constructor before CeaateViewList runs, since the list builder
        /// switches on this field.
        /// </summary>
        private FunctionModel _functionModel;
        /// <summary>
        /// 功能类型
        /// </summary>
        public FunctionModel FunctionModel { get { return _functionModel; } set { SetProperty(ref _functionModel, value); } }


        private string _stateStr;
        /// <summary>
        /// 权限状态文本
        /// </summary>

        public string StateStr { get { return _stateStr; } set { SetProperty(ref _stateStr, value); } }

        /// <summary>
        /// Recomputed from isActivity on every read; it has no setter and raises no change
        /// notification of its own.
        /// </summary>
        public bool IsCanSelect { get { return !isActivity; } }

        private bool _isRequesError;
        /// <summary>
        /// 是否是请求权限错误
        /// </summary>
        public bool isRequesError { get { return _isRequesError; } set { SetProperty(ref _isRequesError, value); } }

        private string _RequestErrorStr;
        /// <summary>
        /// 请求错误原因
        /// </summary>
        public string RequestErrorStr { get { return _RequestErrorStr; } set { SetProperty(ref _RequestErrorStr, value); } }



        private string _FeatureName;
        /// <summary>
        /// 功能名称
        /// </summary>
        public string FeatureName { get { return _FeatureName; } set { SetProperty(ref _FeatureName, value); } }

        private ImageSource _featureIcon;
        /// <summary>
        /// 功能图标
        /// </summary>
        public ImageSource FeatureIcon { get { return _featureIcon; } set { SetProperty(ref _featureIcon, value); } }

        public string Feature { get; set; }

        /// <summary>
        /// Child rows filled by CeaateViewList; the list starts empty and stays empty for the
        /// parameterless constructor or for a FunctionModel that has no case.
        /// </summary>
        public ObservableCollection<FeatureModel> featureModels { get; set; } = new ObservableCollection<FeatureModel>();

        private bool isPop;
        public bool IsPop { get => isPop; set => SetProperty(ref isPop, value); }


        /// <summary>
        /// Holds ready-made display text from FeatureNameTool or the resources, not a number.
        /// </summary>
        private string _FreeTimes;
        /// <summary>
        /// 剩余时间参考计数
        /// </summary>
        public string FreeTimes { get => _FreeTimes; set { SetProperty(ref _FreeTimes, value); } }


        private bool _isFreeTimeVisibility;
        /// <summary>
        /// 是否显示参考计数
        /// </summary>
        public bool isFreeTimeVisibility { get { return _isFreeTimeVisibility; } set => SetProperty(ref _isFreeTimeVisibility, value); }

        private bool _IsErrorPop;
        /// <summary>
        /// 是否弹出错误弹窗
        /// </summary>
        public bool IsErrorPop { get { return _IsErrorPop; } set => SetProperty(ref _IsErrorPop, value); }
        public FeatureStatus Status { get; set; }


        private bool _isSelected;
        /// <summary>
        /// 是否选择
        /// </summary>
        public bool IsSelected { get { return _isSelected; } set 
            {

                // An activated feature that is not in error can't be cleared: any value, false
                // included, is replaced with true. With isActivity true and isError false, setting
                // false stores true; with isError true, the given value is kept. This IsSelected
                // has its own field, separate from BaseFeature.isSelected.
                if (isActivity & !isError) 
                {
                    value = true;
                }
               
                SetProperty(ref _isSelected, value); } }

        public DelegateCommand<object> TogetCommand { get; set; }
        public DelegateCommand MouseLeaveCommand { get; set; }
        public DelegateCommand MouseEnterCommand { get; set; }

        public DelegateCommand ErrorMouseEnterCommand { get; set; }
        public DelegateCommand ErrorMouseLeaveCommand { get; set; }


        /// <summary>
        /// The parameterless constructor wires all five commands; it is the one used for every
        /// child row added to featureModels.
        /// </summary>
        public FeatureModel()
        {
            this.TogetCommand = new DelegateCommand<object>(Onget);
            this.MouseLeaveCommand = new DelegateCommand(Leave);
            this.MouseEnterCommand = new DelegateCommand(Enter);
            // 错误弹窗
            ErrorMouseEnterCommand = new DelegateCommand(ErrorMouseEnter);
            ErrorMouseLeaveCommand = new DelegateCommand(ErrorMouseLeave);
        }

        /// <summary>
        /// IsErrorPop and IsPop follow the pointer: the enter handlers set them to true, and the
        /// leave handlers set them to false.
        /// </summary>
        private void ErrorMouseLeave()
        {
            IsErrorPop = false;
        }

        private void ErrorMouseEnter()
        {
            IsErrorPop = true;
        }

        private void Leave()
        {
            IsPop = false;
        }
        private void Enter()
        {
            IsPop = true;
        }


        


        /// <summary>
        /// FunctionModel is assigned first because CeaateViewList reads _functionModel. Only
        /// TogetCommand is created here, unlike in the parameterless constructor.
        /// </summary>
        public FeatureModel(FunctionModel functionModel)
        {
            this.FunctionModel = functionModel;

            this.TogetCommand = new DelegateCommand<object>(Onget);
            CeaateViewList();


        }
        /// <summary>
        /// The null-conditional invoke does nothing when no handler is attached.
        /// </summary>
        private void Onget(object obj)
        {
            OnBuyEvent?.Invoke(obj as FeatureModel);
        }

        /// <summary>
        /// 创建功能列表
        /// </summary>
        private void CeaateViewList()
        {
            (int freeRecover, int freeFix) = ServiceLocator.Current.GetInstance<IRegisterService>().ReadUsedTimes();
            // The used counts come from the IRegisterService resolved through the service locator
            // before the switch, so that service must be resolvable even for cases that don't use
            // the counts. Each case sets the Feature code that FeatureNameTool.GetModelFromCode
            // maps back to the same FunctionModel, a localized title, and child rows whose isFree
            // marks the free items. The default case leaves Feature null and the list empty.
            switch (_functionModel)
            {
                case FunctionModel.Recover_Lost_Data:
                    Feature = "35-004";
                    // 名称
                    FeatureName = GetResourceValue("ModuleEntry_Recover_Title");
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function1"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function2"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function3"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function4"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function5"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function6"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Recover_Function7"), isFree = false });
                    break;
                case FunctionModel.Extract_Importtant_Data:
                    // 名称
                    Feature = "35-005";
                    FeatureName = GetResourceValue("ModuleEntry_Extract_Title");
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Extract_Function1"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Extract_Function2"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Extract_Function3"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Extract_Function4"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Extract_Function5"), isFree = false });
                    break;
                case FunctionModel.Repair_System_Problem:
                    Feature = "35-002";
                    FeatureName = GetResourceValue("ModuleEntry_Repair_Title");
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Repair_Function1"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Repair_Function2"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Repair_Function3"), isFree = false });

                    break;
                case FunctionModel.Upgrade_OS:
                    Feature = "35-006";
                    // Upgrade_OS shows remaining-use text built from freeRecover, both on the
                    // model itself and on its third, non-free row. For example, freeRecover 1
                    // gives the plural text formatted with 2 and 3.
                    isFreeTimeVisibility = true;
                    FreeTimes = FeatureNameTool.GetReminTimes(freeRecover);
                    FeatureName = GetResourceValue("ModuleEntry_Reinstall_Title");
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Upgrade_Function1"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Upgrade_Function2"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Upgrade_Function3"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminTimes(freeRecover) });
                    break;
                case FunctionModel.Clear_System_Cache:
                    Feature = "35-007";
                    // Clear_System_Cache uses freeFix the same way, on the model and on its third
                    // row.
                    isFreeTimeVisibility = true;
                    FreeTimes = FeatureNameTool.GetReminTimes(freeFix);
                    FeatureName = GetResourceValue("ModuleEntry_Clean_Title");
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Clear_Function1"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Clear_Function2"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Clear_Function3"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminTimes(freeFix) });
                    break;
                case FunctionModel.Remove_FRP_Lock:
                    Feature = "35-001";
                    FeatureName = GetResourceValue("ModuleEntry_Remove_Title");
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Remove_Fcuntion1"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Remove_Fcuntion2"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Remove_Fcuntion3"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("Remove_Fcuntion4"), isFree = false });
                    break;
                case FunctionModel.Bypass_FRP_Lock:
                    Feature = "35-003";
                    FeatureName = GetResourceValue("ModuleEntry_Bypass_Title");
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("ByPass_Function1"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("ByPass_Function2"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("ByPass_Function3"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("ByPass_Function4"), isFree = false });
                    break;
                case FunctionModel.Manage_Device_Data:
                    Feature = "35-008";
                    isFreeTimeVisibility = true;
                    // The header text sums the free Backup and Transfer counts. A sum of exactly
                    // 100 uses the fixed "100items" text; any other sum picks singular or plural
                    // wording through GetReminCounts and formats it with the sum and 100. Example:
                    // Backup 20 and Transfer 30 give 50, so the plural key is formatted with 50
                    // and 100.
                    if ((TimeLimitService.Instance.GetFreeCount(LimitType.Backup) + TimeLimitService.Instance.GetFreeCount(LimitType.Transfer)) == 100)
                    {
                        FreeTimes = GetResourceValue("100items");
                    }
                    else
                    {
                        FreeTimes = FeatureNameTool.GetReminCounts(TimeLimitService.Instance.GetFreeCount(LimitType.Backup) + TimeLimitService.Instance.GetFreeCount(LimitType.Transfer)).Format(TimeLimitService.Instance.GetFreeCount(LimitType.Backup) + TimeLimitService.Instance.GetFreeCount(LimitType.Transfer), 100);
                    }

                    FeatureName = GetResourceValue("ModuleEntry_DataManager_Title");
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip1"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip2"), isFree = true, });
                    // The Backup and Transfer rows each format their own free count against 50,
                    // independently of the summed header text.
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip3"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminCounts(TimeLimitService.Instance.GetFreeCount(LimitType.Backup)).Format(TimeLimitService.Instance.GetFreeCount(LimitType.Backup), 50) });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip4"), isFree = false, isFreeTimeVisibility = true, FreeTimes = FeatureNameTool.GetReminCounts(TimeLimitService.Instance.GetFreeCount(LimitType.Transfer)).Format(TimeLimitService.Instance.GetFreeCount(LimitType.Transfer), 50) });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip5"), isFree = true, });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip6"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip7"), isFree = false });
                    featureModels.Add(new FeatureModel() { FeatureName = GetResourceValue("DroidKit_Limit_Device_Tip8"), isFree = false });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A null or empty key returns an empty string without calling the resource manager; any
        /// other key is passed to it as is.
        /// </summary>
        private string GetResourceValue(string Key)
        {
            if (string.IsNullOrEmpty(Key))
            {
                return "";
            }
            return Resource.Utilities.ResourceManager.GetResourceValue(Key);
        }
    }


    /// <summary>
    /// Plain carrier for the page the flow came from, the opener, the function and an over-count
    /// flag; it raises no notifications.
    /// </summary>
    public class LimitPageMode
    {
        public Module.Base.Utilities.PageType FromPage { get; set; }
        public OpenFrom OpenFrom { get; set; }
        public FunctionModel FunctionModel { get; set; }
        public bool IsOverCount { get; set; }
    }

    /// <summary>
    /// Plain carrier for a feature code and a target device id; it raises no notifications.
    /// </summary>
    public class VerifyModel
    {
        public string Feature { get; set; }
        public bool isToDevice { get; set; }
        public string DeviceID { get; set; }
    }
}
