/*
 * Lets the user pick a local firmware zip after the automatic ROM lookup fails, and shows help
 * links that depend on the device brand. On arrival it caches the module parameter and builds the
 * clickable help text: the BrandEnum.Xiaomi, OnePlus and Redmi branch links to FixM's current
 * download URL, while other brands get a firmware site link built from the best ROM info known
 * plus a third help step. The add command opens a file dialog and hands the first file to a
 * brand-specific handler. The Samsung handler makes sure WebSamRomModel exists, stores romPath and
 * opens the repair page. The Xiaomi handler registers the path with FixM and checks flash mode
 * before navigating. Loading blocks both add and back while work runs, and going back clears both
 * ROM models.
 */
using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Module.Repair.Model;
using System;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media;
using Utilities.FileFolderDialog;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Utilities.WPF.UI;
using Prism.Commands;
using Prism.Regions;
using Service.Android.Rom.Model;
using Core.Tracing.Enum;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Control;
using Service.Android.Fix;

namespace Module.Repair.ViewModel
{
    public class WebDownloadAndroidRomViewModel : ModuleBase
    {
        /// <summary>
        /// Set in OnNavigatedTo and read by CreateClickText and AddXiaomiFirmware, so both depend
        /// on the page having been navigated to first.
        /// </summary>
        private Model.RepairModuleParameter repairModuleParameter;

        /// <summary>
        /// Created in code rather than in XAML and replaced on each arrival by CreateClickText.
        /// </summary>
        private TextBlock _samfwUrl;
        private bool _loading;
        private TextBlock _samStep3;
        /// <summary>
        /// True only in the non-Xiaomi branch, which is also the only branch that builds SamStep3.
        /// </summary>
        private bool isShowStep3;

        public WebDownloadAndroidRomViewModel()
        {
            CommandBack = new DelegateCommand(OnCommandBack);
            CommandAdd = new DelegateCommand(OnCommandAdd);
        }

        public TextBlock SamfwUrl
        {
            get { return _samfwUrl; }
            set { SetProperty(ref _samfwUrl, value); }
        }

        public bool Loading
        {
            get { return _loading; }
            set { SetProperty(ref _loading, value); }
        }

        public TextBlock SamStep3
        {
            get { return _samStep3; }
            set { SetProperty(ref _samStep3, value); }
        }

        public bool IsShowStep3
        {
            get { return isShowStep3; }
            set { SetProperty(ref isShowStep3, value); }
        }

        private void OnCommandAdd()
        {
            // Ignoring clicks while Loading stops a second firmware from being added while the
            // first is still being processed.
            if (Loading)
            {
                return;
            }
            ModuleParameter.SubmitAction(EventAction.F52, TrackingLableType.Common, "Add");
            // An empty result means the dialog was cancelled; otherwise only the first selected
            // file is used.
            var result = ChooseDialogTool.OpenSelectFileDialog("(*.zip)|*.zip");
            if (result.Count == 0)
            {
                return;
            }
            RepairModuleParameter parameter = (RepairModuleParameter)ModuleParameter;
            ModuleParameter.SubmitAction(EventAction.F29, TrackingLableType.Common, $"By:Click; Brand:{parameter.DeviceBrand}");
            // Uses the same brand grouping as CreateClickText, so the help text and the add
            // handler always follow the same branch.
            switch (parameter.DeviceBrand)
            {
                case BrandEnum.Xiaomi:
                case BrandEnum.OnePlus:
                case BrandEnum.Redmi:
                    AddXiaomiFirmware(result[0]);
                    break;

                default:
                    AddSamsungFirmware(result[0]);
                    break;
            }
        }

        /// <summary>
        /// Only a name ending in ".zip" (in any case) is accepted; any other name shows the
        /// step-one error text. The background step makes sure WebSamRomModel exists before the
        /// repair page reads it.
        /// </summary>
        private void AddSamsungFirmware(string path)
        {
            // FileInfo.Length is read for the log line, and reading it throws if the chosen file
            // no longer exists.
            var fileInfo = new FileInfo(path);
            WriteInfo($"selected samsung firmware: {path}, size:{fileInfo.Length}");
            if (fileInfo.Name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                Loading = true;
                // Three cases for WebSamRomModel: an existing one is kept; if only SamRomModel
                // exists, its Model, Region and PDAVersion are copied, but not CSC or modem; if
                // both are null, the placeholders "UnknownModel", "UnknownRegion" and "UnknownPDA"
                // are used.
                FunctionInvoke.InvokeByThread(() =>
                {
                    //是网页引导失败的进入手动选择固件,新建一个
                    //一定是没有获取网页版信息的
                    if (((ModuleParameter as RepairModuleParameter).WebSamRomModel == null) &&
                        ((ModuleParameter as RepairModuleParameter).SamRomModel != null))
                    {
                        (ModuleParameter as RepairModuleParameter).WebSamRomModel = new SamRomModel();
                        (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model = (ModuleParameter as RepairModuleParameter).SamRomModel.Model;
                        (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region = (ModuleParameter as RepairModuleParameter).SamRomModel.Region;
                        (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion = (ModuleParameter as RepairModuleParameter).SamRomModel.PDAVersion;
                    }
                    //获取失败or设备连接电脑失败且选择了型号
                    else if (((ModuleParameter as RepairModuleParameter).WebSamRomModel == null) &&
                        ((ModuleParameter as RepairModuleParameter).SamRomModel == null))
                    {
                        (ModuleParameter as RepairModuleParameter).WebSamRomModel = new SamRomModel();
                        (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model = "UnknownModel";
                        (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region = "UnknownRegion";
                        (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion = "UnknownPDA";
                    }

                    var Model = (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model;
                    var Region = (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region;
                    var PDAVersion = (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion;
                },
                "Repair_Web_Download_Rom",
                (string errorEvent) =>
                {
                },
                (bool result) =>
                {
                    // Back on the UI thread, the full path is stored as romPath and a guide
                    // parameter is built whose previous view is this page and whose next view is
                    // the erase-device page.
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        Loading = false;

                        (ModuleParameter as RepairModuleParameter).romPath = fileInfo.FullName;
                        GuideParameter guideParameter = new GuideParameter()
                        {
                            PreRegionName = RegionNames.Repair_MainView,
                            PreViewName = NavigationName.Repair_Web_Download_Rom,
                            NextRegionName = RegionNames.Repair_MainView,
                            NextViewName = NavigationName.Repair_Erase_Android_Device,
                        };
                        // The parameter is added before the registration check, so it is already
                        // in place for the navigation that follows a passed check.
                        AddNavigateParameter(NavigationParameter.Parameter, guideParameter);
                        // If the check returns false, the user stays here, but romPath has already
                        // been stored on the module parameter.
                        if (!CheckIsRegisted(PageType.Repair_Erase_Android, "", true))
                        {
                            return;
                        }
                        RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Repair_Android);
                    });
                });
                return;
            }
            OpenConfirmationWindow(GetResourceValue(StringResources.Pepair_Search_Rom_Error_Step1), ConfirmWindowButtonType.Ok);
        }

        private void AddXiaomiFirmware(string path)
        {
            // Unlike the Samsung handler, a non-zip path is dropped without any message.
            if (!path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            Loading = true;
            WriteInfo($"selected miui firmware: {path}, size:{new FileInfo(path).Length}");
            FunctionInvoke.InvokeByThread
            (
                () =>
                {
                    // Home and back are disabled for the whole check and switched back on in the
                    // final callback.
                    ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
                    ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
                    // A false result from FixM means the zip was not accepted as firmware, and the
                    // user gets the not-match message and stays on this page.
                    if (!Service.Android.Fix.FixM.Instance.UpdateLocalFirmwarePath(path))
                    {
                        OpenConfirmationWindow(GetResourceValue("Fix_Download_Xiaomi_FirmwareNotMatch"), ConfirmWindowButtonType.Ok);
                    }
                    else if (CheckIsRegisted(PageType.Repair_Erase_Android, "", true))
                    {
                        //进行检测
                        if (!Service.Android.Fix.FixM.Instance.CheckFlashModeDevice(out bool onlyOneDevice))
                        {
                            // A failed flash-mode check with more than one candidate shows the
                            // multi-device tip. With a single device, the user goes to the repair
                            // page with IsFixXiaomi set and the stored DeviceBrand.
                            if (!onlyOneDevice)
                            {
                                OpenConfirmationWindow(GetResourceValue("Fix_System_Xiaomi_MoreDevice_Tip"), ConfirmWindowButtonType.Ok);
                            }
                            else
                            {
                                GuideParameter guideParameter = new GuideParameter()
                                {
                                    PreRegionName = RegionNames.Repair_MainView,
                                    PreViewName = NavigationName.Repair_Web_Download_Rom,
                                    NextRegionName = RegionNames.Repair_MainView,
                                    NextViewName = NavigationName.Repair_Erase_Android_Device,
                                    IsFixXiaomi = true,
                                    BrandEnum = repairModuleParameter.DeviceBrand
                                };
                                AddNavigateParameter(NavigationParameter.Parameter, guideParameter);
                                RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Repair_Android);
                            }
                        }
                        else
                        {
                            // A device already in flash mode goes straight to the erase-device
                            // page, with no guide parameter added.
                            RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Erase_Android_Device);
                        }
                    }
                    // Loading is cleared here and again in the final callback, so it ends false on
                    // both the normal path and the error path.
                    Loading = false;
                },
                "Select Xiaomi",
                (string error) =>
                {
                    WriteWarning($"add xiaomi firmware ex:{error}");
                },
                (bool final) =>
                {
                    Loading = false;
                    ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
                    ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
                }
            );
        }

        private void OnCommandBack()
        {
            //正在加载中不允许返回
            if(Loading)
            {
                return;
            }
            ModuleParameter.SubmitAction(EventAction.F52, TrackingLableType.Common, "Back");
            // Tracking is recorded before leaving, and OnGoBackEvent clears the shared ROM models.
            OnGoBackEvent();
        }

        /// <summary>
        /// Clearing both models makes the next pass through the device guide start with no ROM
        /// data.
        /// </summary>
        public override void OnGoBackEvent()
        {
            (ModuleParameter as RepairModuleParameter).SamRomModel = null;
            (ModuleParameter as RepairModuleParameter).WebSamRomModel = null;
            RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Guide_Device);
        }

        public void CreateClickText()
        {
            // The three flash-mode brands share one layout; every other brand falls through to the
            // Samsung layout.
            switch (repairModuleParameter.DeviceBrand)
            {
                case BrandEnum.Xiaomi:
                case BrandEnum.OnePlus:
                case BrandEnum.Redmi:
                    XiaomiUI();
                    break;
                default:
                    SamsungUI();
                    break;
            }
        }

        private void XiaomiUI()
        {
            IsShowStep3 = false;
            // The link's command reads FixM.Instance.CurrentDownloadUrl at click time, so the link
            // follows the URL FixM holds when clicked rather than when the text was built.
            SamfwUrl = UITool.CreateClickTextBlock(GetResourceValue(StringResources.Fix_Download_Xiaomi_Step1), GetResourceObject("Brush_Foreground_Normal") as Brush,
                "{0}", GetResourceValue(StringResources.Fix_Download_Xiaomi_Step1_1), new DelegateCommand(() =>     
                {
                    var url = FixM.Instance.CurrentDownloadUrl;
                    ModuleParameter.SubmitAction(EventAction.F51, TrackingLableType.RepairSamfw, "Click", url);
                    WebTool.OpenWebPage(url);
                }), "StyleFontButton", new System.Windows.Thickness());
            SamfwUrl.FontSize = 14;
            // No third step exists for this branch, so SamStep3 is cleared together with
            // IsShowStep3.
            SamStep3 = null;
        }

        private void SamsungUI()
        {
            IsShowStep3 = true;
            SamfwUrl = UITool.CreateClickTextBlock(GetResourceValue(StringResources.Pepair_Search_Rom_Error_Step1), GetResourceObject("Brush_Foreground_Normal") as Brush, "https://samfw.com/", "https://samfw.com/",
                new DelegateCommand(() =>
                {
                    // The link target is chosen at click time, with WebSamRomModel first, then
                    // SamRomModel, and finally WebPhoneModel alone. For example, after
                    // AddSamsungFirmware set the placeholders, the path ends in
                    // UnknownModel/UnknownRegion/UnknownPDA.
                    string url = null;
                    if (((ModuleParameter as RepairModuleParameter).WebSamRomModel == null))
                    {
                        //两个判空情况都会进入
                        //最初的错误引导
                        //手动选择连接失败的错误引导 但没有数据
                        if (((ModuleParameter as RepairModuleParameter).SamRomModel == null))
                        {
                            url = $"https://samfw.com/firmware/{(ModuleParameter as RepairModuleParameter).WebPhoneModel}";
                        }
                        else//中间的错误引导 手动选择失败 有数据
                        {
                            var Model = (ModuleParameter as RepairModuleParameter).SamRomModel.Model;
                            var Region = (ModuleParameter as RepairModuleParameter).SamRomModel.Region;
                            var PDAVersion = (ModuleParameter as RepairModuleParameter).SamRomModel.PDAVersion;
                            url = $"https://samfw.com/firmware/{Model}/{Region}/{PDAVersion}";
                        }
                    }
                    else
                    {
                        //最后的错误引导
                        var Model = (ModuleParameter as RepairModuleParameter).WebSamRomModel.Model;
                        var Region = (ModuleParameter as RepairModuleParameter).WebSamRomModel.Region;
                        var PDAVersion = (ModuleParameter as RepairModuleParameter).WebSamRomModel.PDAVersion;
                        url = $"https://samfw.com/firmware/{Model}/{Region}/{PDAVersion}";
                    }
                    // The chosen URL is recorded in tracking before the page is opened.
                    ModuleParameter.SubmitAction(EventAction.F51, TrackingLableType.RepairSamfw, "Click", url);
                    WebTool.OpenWebPage(url);
                }), 
                "StyleFontButton", 
                new System.Windows.Thickness());
            SamfwUrl.FontSize = 14;

            // The third step opens a URL taken from the string resources, not one built from the
            // ROM data.
            SamStep3 = UITool.CreateClickTextBlock(GetResourceValue(StringResources.Pepair_Search_Rom_Error_Step3), GetResourceObject("Brush_Foreground_Explian") as Brush,
                "{0}", GetResourceValue(StringResources.Pepair_Search_Rom_Error_Step3_BtnText),
                new DelegateCommand(() => 
                {
                    WebTool.OpenWebPage(GetResourceValue(StringResources.Pepair_Search_Rom_Error_Step3_url));
                }),
                "StyleFontButton",
                new System.Windows.Thickness());
            SamStep3.FontSize = 14;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // A direct cast is used here, so a module parameter that is not a
            // RepairModuleParameter throws at once instead of leaving a null.
            repairModuleParameter = (RepairModuleParameter)ModuleParameter;
            ModuleParameter.SubmitAction(EventAction.F49);

            // The help text is built after the cache is set because CreateClickText reads
            // repairModuleParameter.DeviceBrand.
            CreateClickText();
        }

        public DelegateCommand CommandBack { get; }
        public DelegateCommand CommandAdd { get; }
    }

}
