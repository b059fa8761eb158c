/*
 * Provides the base for the flash and recovery guide pages and two recovery guide pages built on
 * it. GuideViewModelBase reloads GuideParameter from the CommonParam navigation parameter on every
 * visit, and each subclass reads it only after calling base. EnterRecoveryViewModel leaves two
 * decisions to subclasses: the region name, through SetRecoveryGuideStep, and what the OK button
 * does, through NextPage. It puts a Recovery or Recovery_Fix StepGuideParameter into StepGuideView
 * inside that region. WipeRecoveryViewModel shows the wipe steps and listens for USB device
 * connection only while it is the current page; the first connection moves it to the next view.
 */
using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Module;
using Prism.Commands;
using Project.Enums.Control;
using Prism.Regions;
using Service.Android.Connection;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    #region GuideViewModelBase 刷机向导基类

    /// <summary>
    /// 刷机向导基类
    /// </summary>
    /// <seealso cref="Module.Base.ViewModel.Module.ModuleBase" />
    public class GuideViewModelBase : ModuleBase
    {
        #region 变量

        /// <summary>
        /// 向导参数对象类
        /// </summary>
        protected GuideParameter GuideParameter;

        #endregion

        #region 方法
        #region 重写modulebase方法

        /// <summary>
        /// 每次导航进入时执行
        /// </summary>
        /// <param name="navigationContext">导航上下文.</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // GuideParameter is replaced on every visit, so values from an earlier navigation
            // never carry over once this line has run.
            base.OnNavigatedTo(navigationContext);
            // 获取向导类型
            GuideParameter = GetNavigateParameterValue<GuideParameter>(NavigationParameter.CommonParam);
        }

        #endregion
        #endregion
    }
    #endregion

    /// <summary>
    /// 进入Recovery指导基类
    /// </summary>
    /// <seealso cref="Module.Base.ViewModel.CommonControl.Guide.GuideViewModelBase" />
    public abstract class EnterRecoveryViewModel : GuideViewModelBase
    {
        #region variate

        private bool _isNomalFeedBack = true;
        #endregion

        #region property

        /// <summary>
        /// Not assigned in this class; whatever a subclass leaves here is copied into the
        /// StepGuideParameter built in GoToGuideStep.
        /// </summary>
        protected bool IsExtractModule;

        #region Command

        public DelegateCommand CommandLoaded { get; }

        public DelegateCommand CommandOk { get; }

        public DelegateCommand<string> GuideChangeCommand { get; }

        public DelegateCommand CommandHelp { get; set; }
        #endregion

        #region 变量

        /// <summary>
        /// 当前操作
        /// </summary>
        OperateEnum _operateEnum;
        /// <summary>
        /// 帮助显示文本
        /// </summary>
        string _helpButtonText;
        /// <summary>
        /// Its text is chosen in OnNavigatedTo according to the current module.
        /// </summary>
        public string HelpButtonText
        {
            get { return _helpButtonText; }
            set { SetProperty(ref _helpButtonText, value); }
        }

        #endregion


        #region 属性

        #endregion

        /// <summary>
        /// 品牌图像
        /// </summary>
        System.Windows.Media.ImageSource brandImage;
        /// <summary>
        /// 品牌图像
        /// </summary>
        public System.Windows.Media.ImageSource BrandImage
        {
            get { return brandImage; }
            set
            {
                SetProperty(ref brandImage, value);
            }
        }

        /// <summary>
        /// 显示图片
        /// </summary>
        bool isShowBrandImage;
        /// <summary>
        /// 显示图片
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

        /// <summary>
        /// 恢复模式内容
        /// </summary>
        private string recoeryContent;
        /// <summary>
        /// Filled from SetRecoveryGuideStep in OnNavigatedTo and then used as the target region
        /// name by GoToGuideStep.
        /// </summary>
        public string RecoeryContent
        {
            get { return recoeryContent; }
            set
            {
                SetProperty(ref recoeryContent, value);
            }
        }

        bool isSamsung;
        /// <summary>
        /// True only when the brand in GuideParameter is Samsung; it is recalculated on each visit.
        /// </summary>
        public bool IsSamsung
        {
            get { return isSamsung; }
            set { SetProperty(ref isSamsung, value); }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public EnterRecoveryViewModel()
        {
            CommandLoaded = new DelegateCommand(OnCommandLoaded);
            CommandOk = new DelegateCommand(OnCommandOk);
            GuideChangeCommand = new DelegateCommand<string>(OnGuideChange);
            CommandHelp = new DelegateCommand(OnCommandHelp);
        }
        private void OnCommandHelp()
        {
            OpenSupportDialogWindow();
        }
        #endregion

        #region 方法
        #region 向导模式改变

        private void OnCommandLoaded()
        {
            // Shows the last chosen step again, or default(OperateEnum) if no layout has been
            // picked yet.
            GoToGuideStep(_operateEnum);
        }

        /// <summary>
        /// 导航状态改变
        /// </summary>
        /// <param name="buttonLayout">The phone's button layout the user picked.</param>
        private void OnGuideChange(string buttonLayout)
        {
            // Any string that is not one of the two named ones falls back to Samsung_With_Home,
            // null included. This differs from FlashGuideViewModel, which ignores unknown values.
            if (buttonLayout == "WithoutHomeButton")
                GoToGuideStep(OperateEnum.Samsung_Without_Home);
            else if (buttonLayout == "WithBixbyHomeButton")
                GoToGuideStep(OperateEnum.Samsung_With_Bixby_Home);
            else
                GoToGuideStep(OperateEnum.Samsung_With_Home);
        }

        private void GoToGuideStep(OperateEnum operateEnum)
        {
            _operateEnum = operateEnum;
            AddNavigateParameter(NavigationParameter.CommonParam, new StepGuideParameter()
            {
                GuideEnum = GuideParameter.IsFixXiaomi ? GuideEnum.Recovery_Fix : GuideEnum.Recovery,
                IsFixXiaomi = GuideParameter.IsFixXiaomi,
                OperateEnum = operateEnum,
                IsExtractModule = IsExtractModule,
                BrandEnum = GuideParameter.BrandEnum,
                PreNavigationName = GuideParameter.PreViewName,
                PreRegionName = GuideParameter.PreRegionName
            });
            // RecoeryContent must already be set by OnNavigatedTo, or the navigation has no valid
            // region to target.
            RequestNavigate(RecoeryContent, NavigationName.StepGuideView);
        }

        #endregion

        #region 事件响应(下一步继续)

        /// <summary>
        /// 命令ok
        /// </summary>
        private void OnCommandOk()
        {
            // Hands the subclass the step stored by the last GoToGuideStep call.
            NextPage(_operateEnum);
        }

        /// <summary>
        /// 取消命令
        /// </summary>
        private void OnCommandCancel()
        {
        }

        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="operateEnum">操作的方法.</param>
        public abstract void NextPage(OperateEnum operateEnum);

        /// <summary>
        /// 设置恢复向导界面。
        /// </summary>
        /// <returns></returns>
        public abstract string SetRecoveryGuideStep();
        #endregion

        #region 重写modulebase方法

        /// <summary>
        /// 每次导航走到这个界面都执行
        /// </summary>
        /// <param name="navigationContext">导航上下文</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Must run first so that GuideParameter is loaded before the brand checks below.
            base.OnNavigatedTo(navigationContext);
            // The EmergencyAssistance module gets its own help button text; every other module
            // gets the feedback text.
            if (ViewModelBase.CurrentModuleName == NavigationName.EmergencyAssistance)
            {
                _isNomalFeedBack = false;
                HelpButtonText = GetResourceValue(ResourceItem.EmergencyAssistance_Problems_Process_Touch.ToString());
            }
            else
            {
                _isNomalFeedBack = true;
                HelpButtonText = GetResourceValue(ResourceItem.Repair_Recovery_Guide_Feedback.ToString());
            }

            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            // Calls the abstract method during navigation, so the subclass must have what it needs
            // ready before this point.
            RecoeryContent = SetRecoveryGuideStep();
            IsSamsung = (GuideParameter.BrandEnum == BrandEnum.Samsung);
            // Reset on each visit and turned on only for Xiaomi, Redmi and POCO. For example, POCO
            // loads "SVG_Bypass_POCO_Logo".
            IsShowBrandImage = false;
            switch (GuideParameter.BrandEnum)

            {
                case BrandEnum.Xiaomi:
                case BrandEnum.Redmi:
                case BrandEnum.POCO:
                    IsShowBrandImage = true;
                    BrandImage = GetImageSourceValue(string.Format("SVG_Bypass_{0}_Logo", GuideParameter.BrandEnum));
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 返回按钮或快捷键返回时执行此方法。
        /// </summary>
        public override void OnGoBackEvent()
        {
            // Back is sent to OnBack with an empty string and does not go through
            // base.OnGoBackEvent.
            OnBack("");
        }


        #endregion
        #endregion
    }
    #region WipeRecoveryViewModel 执行ReovoryWipe操作

    /// <summary>
    /// 执行ReovoryWipe操作
    /// </summary>
    /// <seealso cref="Module.Base.ViewModel.CommonControl.Guide.GuideViewModelBase" />
    public class WipeRecoveryViewModel : GuideViewModelBase
    {
        /// <summary>
        /// 跳转下一步
        /// </summary>
        private bool _jumpNext;

        /// <summary>
        /// 帮助按钮命令
        /// </summary>
        public DelegateCommand CommandHelp { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public WipeRecoveryViewModel()
        {
            CommandHelp = new DelegateCommand(OnCommandHelp);
        }
        private void OnCommandHelp()
        {
            OpenSupportDialogWindow();
        }
        /// <summary>
        /// 跳转向导界面
        /// </summary>
        /// <param name="brandEnum">当前解锁的手机品牌.</param>
        private void GoToGuideStep(BrandEnum brandEnum)
        {
            // No OperateEnum is set for the wipe guide; only the brand and the previous region and
            // view are passed on.
            AddNavigateParameter(NavigationParameter.CommonParam, new StepGuideParameter()
            {
                PreRegionName = GuideParameter.PreRegionName,
                PreNavigationName = GuideParameter.PreViewName,
                GuideEnum = GuideEnum.Wipe,
                BrandEnum = brandEnum,
            });

            // Always targets the fixed region "Guide_Wipe_Content".
            RequestNavigate("Guide_Wipe_Content", NavigationName.StepGuideView);
        }

        /// <summary>
        /// 连接成功，跳转到flash界面。
        /// </summary>
        private void OnNext()
        {
            RequestNavigate(GuideParameter.NextRegionName, GuideParameter.NextViewName);
        }

        /// <summary>
        /// 普通模式导航跳转时触发
        /// </summary>
        /// <param name="navigationContext">导航上下文</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            // Reset on each visit so that one device connection can move the page forward again.
            _jumpNext = false;
            // Paired with the removal in OnNavigatedFrom, so the handler is attached only while
            // this page is shown and is never added twice across visits.
            AndroidConnect.Instance.USBDeviceConnectingEvent += Instance_USBDeviceConnectingEvent;
            GoToGuideStep(GuideParameter.BrandEnum);
        }

        /// <summary>
        /// 导航从此界面离开时触发
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            AndroidConnect.Instance.USBDeviceConnectingEvent -= Instance_USBDeviceConnectingEvent;
        }

        private void Instance_USBDeviceConnectingEvent(Project.AndroidData.Connect.UsbDevice device)
        {
            // Only the first connecting event after a visit navigates; later events are ignored
            // until OnNavigatedTo resets the flag.
            if (_jumpNext == false)
            {
                _jumpNext = true;
                OnNext();
            }
        }

        /// <summary>
        /// 返回事件
        /// </summary>
        public override void OnGoBackEvent()
        {
            // Back uses OnBack with an empty string, the same as EnterRecoveryViewModel.
            OnBack("");
        }
    }
    #endregion
}
