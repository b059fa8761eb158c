/*
 * Shows the steps for putting a phone into flash or download mode, then checks for the device and
 * moves on. OnNavigatedTo runs first: the base class loads GuideParameter, and this class picks
 * the region name held in FlashContent and sends a tracking event. When the view loads, or a
 * button layout is picked, GoToGuideStep puts a StepGuideParameter into the view named
 * StepGuideView inside that region. CommandOk checks the device, on a worker delegate in the
 * Xiaomi fix path or through AndroidConnect otherwise. If the check passes, it navigates to the
 * next region and view named in GuideParameter.
 */
using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Module;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Prism.Commands;
using Prism.Regions;
using Service.Android.Connection;
using Service.Android.Fix;
using System;
using System.Windows.Media;
using Utilities.ThreadInvoke;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    /// <summary>
    /// Every command handler reads GuideParameter, so it is only usable after the base
    /// OnNavigatedTo has filled that field.
    /// </summary>
    public class FlashGuideViewModel : GuideViewModelBase
    {
        #region property

        #region Command

        public DelegateCommand CommandOk { get; }

        public DelegateCommand CommandCancel { get; }

        public DelegateCommand CommandLoaded { get; }

        public DelegateCommand<string> GuideChangeCommand { get; }

        public DelegateCommand CommandHelp { get; set; }
        #endregion

        #region Variate
        /// <summary>
        /// 操作方法
        /// </summary>
        OperateEnum _operateEnum;
        /// <summary>
        /// 刷机说明内容
        /// </summary>
        string _flashContent;

        /// <summary>
        /// 标题
        /// </summary>
        string title;
        public string Title
        {
            get { return title; }
            set
            {
                SetProperty(ref title, value);
            }
        }

        /// <summary>
        /// 刷机说明内容
        /// </summary>
        public string FlashContent
        {
            // GoToGuideStep passes this value to RequestNavigate as a region name, so it must
            // match a registered region; OnNavigatedTo sets it to one of three fixed names.
            get { return _flashContent; }
            set
            {
                SetProperty(ref _flashContent, value);
            }
        }

        /// <summary>
        /// 显示图片
        /// </summary>
        bool isShowBrandImage;

        /// <summary>
        /// 是否显示图片
        /// </summary>
        public bool IsShowBrandImage
        {
            get { return isShowBrandImage; }
            set
            {
                SetProperty(ref isShowBrandImage, value);
            }
        }

        /// <summary>
        /// brand图像
        /// </summary>
        ImageSource brandImage;
        /// <summary>
        /// brand图像
        /// </summary>
        public ImageSource BrandImage
        {
            get { return brandImage; }
            set
            {
                SetProperty(ref brandImage, value);
            }
        }

        /// <summary>
        /// 正在检测
        /// </summary>
        bool isLoading;

        /// <summary>
        /// 是否正在检测
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                SetProperty(ref isLoading, value);
            }
        }

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public FlashGuideViewModel()
        {
            CommandOk = new DelegateCommand(OnCommandOk);
            CommandCancel = new DelegateCommand(OnCommandCancel);
            CommandLoaded = new DelegateCommand(OnCommandLoaded);
            GuideChangeCommand = new DelegateCommand<string>(OnGuideChange);
            CommandHelp = new DelegateCommand(OnCommandHelp);
        }

        private void OnCommandHelp()
        {
            OpenSupportDialogWindow();
        }

        #endregion

        #region GetOperateStep

        /// <summary>
        /// 导航状态改变
        /// </summary>
        /// <param name="buttonLayout">The phone's button layout the user picked.</param>
        private void OnGuideChange(string buttonLayout)
        {
            // Only these two strings change the step; any other value, null included, matches no
            // case and leaves the current step shown.
            switch (buttonLayout)
            {
                case "WithoutHomeButton":
                    GoToGuideStep(OperateEnum.Samsung_Without_Home);
                    break;

                case "WithHomeButton":
                    GoToGuideStep(OperateEnum.Samsung_With_Home);
                    break;
            }
        }

        protected void OnCommandLoaded()
        {
            // Until a layout is picked, _operateEnum holds default(OperateEnum); after that, every
            // reload shows the last picked step again.
            GoToGuideStep(_operateEnum);
        }

        /// <summary>
        /// 跳转刷机向导步骤
        /// </summary>
        /// <param name="operateEnum">操作的方法</param>
        private void GoToGuideStep(OperateEnum operateEnum)
        {
            // Stored so that a later CommandLoaded shows this same step again.
            _operateEnum = operateEnum;

            StepGuideParameter stepGuideParameter = new StepGuideParameter()
            {
                GuideEnum = GuideEnum.Download,
                OperateEnum = operateEnum,
                PreNavigationName = GuideParameter.PreViewName,
                PreRegionName = GuideParameter.PreRegionName
            };

            if (GuideParameter.IsFixXiaomi)
            {
                IsShowBrandImage = true;
                stepGuideParameter.IsFixXiaomi = true;
                stepGuideParameter.BrandEnum = GuideParameter.BrandEnum;
                // Replaces the downloading title that OnNavigatedTo set, but only in the Xiaomi
                // fix path.
                Title = GetResourceValue(ResourceItem.Repair_Recovery_Guide_Title.ToString());

                switch (GuideParameter.BrandEnum)
                {
                    case BrandEnum.Xiaomi:
                    case BrandEnum.Redmi:
                    case BrandEnum.POCO:
                        IsShowBrandImage = true;
                        // The enum is formatted by name, so BrandEnum.Redmi gives the key
                        // "SVG_Bypass_Redmi_Logo". For brands outside these three,
                        // IsShowBrandImage is still true from the line above, but BrandImage keeps
                        // its earlier value.
                        BrandImage = GetImageSourceValue(string.Format("SVG_Bypass_{0}_Logo", GuideParameter.BrandEnum));
                        break;

                    default:
                        break;
                }
            }
            else if (GuideParameter.PreRegionName == RegionNames.Extract_SwitchFunction)
            {
                // Set only when the previous region is Extract_SwitchFunction; every other non-fix
                // case sets it to false.
                stepGuideParameter.IsExtractModule = true;
            }
            else
            {
                stepGuideParameter.IsExtractModule = false;
            }
            // The parameter must be added before RequestNavigate so that StepGuideView can read it
            // under CommonParam.
            AddNavigateParameter(NavigationParameter.CommonParam, stepGuideParameter);
            RequestNavigate(FlashContent, NavigationName.StepGuideView);
        }

        #endregion

        #region 事件响应(继续开始)

        /// <summary>
        /// 继续检测刷机模式设备
        /// </summary>
        private void OnCommandOk()
        {
            if (GuideParameter.IsFixXiaomi)
            {
                // IsLoading works as a re-entry guard, so a second click while a check runs
                // returns without doing anything.
                if (IsLoading)
                    return;
                // Home and back stay disabled until the check inside the delegate finishes,
                // whatever its result.
                ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
                ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
                IsLoading = true;

                FunctionInvoke.InvokeByThread(() =>
                {
                    bool isPhone;
                    // isPhone only picks which tip appears on failure: true shows
                    // Fix_System_Xiaomi_NotDevice_Tip, and false shows
                    // Fix_System_Xiaomi_MoreDevice_Tip.
                    bool result = FixM.Instance.CheckFlashModeDevice(out isPhone);
                    ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
                    ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;

                    IsLoading = false;
                    if (!result)
                    {
                        OpenConfirmationWindow(GetResourceValue(isPhone ? ResourceItem.Fix_System_Xiaomi_NotDevice_Tip.ToString() : ResourceItem.Fix_System_Xiaomi_MoreDevice_Tip.ToString()),
                           Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.OK);
                        return;
                    }
                    OnExcuteOk();
                });
                // Returns at once, so that the call below runs only in the non-fix path; the fix
                // path reaches OnExcuteOk from inside the delegate.
                return;
            }

            OnExcuteOk();
        }

        private void OnExcuteOk()
        {
            // In the fix path IsEnterFlash is not updated; the check at the end skips it in that
            // path.
            if (!GuideParameter.IsFixXiaomi)
            {
                // 检测是否进入Samsung下载模式
                IsEnterFlash = AndroidConnect.Instance.IsFlashMode();
            }

            // 打点
            if (GuideParameter.NextRegionName == RegionNames.Reinstall_MainView)
            {
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.FixOsAction_Flash_OK,
                      TrackingLableType.ByWay,
                      "Click",
                      "Reinstall");
            }
            else if (GuideParameter.NextRegionName == RegionNames.Repair_MainView)
            {
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.FixOsAction_Flash_OK, TrackingLableType.By, "Click");
            }
            else
            {
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.FixOsAction_Flash_OK,
                 TrackingLableType.ByType,
                 "Click",
                 GuideParameter.SelectedCategoryString);
            }

            // If a non-fix device is not in flash mode, the user sees a tip and stays on this
            // page; the event above is still recorded first.
            if (!GuideParameter.IsFixXiaomi && !IsEnterFlash)
            {
                OpenConfirmationWindow(GetResourceValue(ResourceItem.Repair_Flash_Downloading_NotConnect_Tip.ToString()), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.OK);
                return;
            }
            RequestNavigate(GuideParameter.NextRegionName, GuideParameter.NextViewName);
        }

        #endregion

        private void OnCommandCancel()
        {
        }

        /// <summary>
        /// Reset to false on each OnNavigatedTo and set only in the non-fix branch of OnExcuteOk.
        /// </summary>
        private bool IsEnterFlash;

        #endregion

        #region Method

        #region 重写modulebase方法
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The base call must come first because it assigns GuideParameter, which everything
            // below reads.
            base.OnNavigatedTo(navigationContext);
            // 允许返回
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            IsEnterFlash = false;
            // Hidden on each visit; GoToGuideStep shows the image again only in the Xiaomi fix
            // path.
            IsShowBrandImage = false;

            // 界面标题和步骤
            Title = GetResourceValue(ResourceItem.Repair_Flash_Guide_Downloading.ToString());
            // Maps the next region to a content region. For example, Reinstall_MainView gives
            // "Guide_Flash_Content_Reinstall", and any unknown region gives
            // "Guide_Flash_Content_Download".
            if (GuideParameter.NextRegionName == RegionNames.Reinstall_MainView)
            {
                FlashContent = "Guide_Flash_Content_Reinstall";
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.FixOsAction_Flash,
                    TrackingLableType.Way,
                    "Reinstall");

            }
            else if (GuideParameter.NextRegionName == RegionNames.Repair_MainView)
            {
                FlashContent = "Guide_Flash_Content_Repair";
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.FixOsAction_Flash);
            }
            else
            {
                FlashContent = "Guide_Flash_Content_Download";
                ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.FixOsAction_Flash,
                    TrackingLableType.Type,
                    GuideParameter.SelectedCategoryString);
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
        }

        public override void OnGoBackEvent()
        {
            // Goes back to the region and view saved in GuideParameter before the base back
            // handling runs.
            RequestNavigate(GuideParameter.PreRegionName, GuideParameter.PreViewName);

            base.OnGoBackEvent();
        }

        #endregion
        #endregion
    }
}
