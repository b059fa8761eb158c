/*
 * Builds a checkable tree of data categories and keeps Next enabled only while some category is
 * chosen. On Next, it records the chosen categories on the shared ExtractModuleParameter and
 * routes by the connected device. A Samsung adb device goes straight to broken-selection. A
 * Samsung USB device has its driver installed and ROM read on a worker thread, then goes on the
 * main thread to selection or to manual code input. Any other brand gets an error dialog, and no
 * device leads to code input. Each visit replaces phoneParameter and hands it the same category
 * tree.
 */
using Module.Base.Enums;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.CommonControl;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Extract.Model;
using Module.Extract.Model.Phone;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Data;
using Project.Events.FunctionButton;
using Service.Android.Connection;
using Service.Android.Rom;
using Service.Android.Rom.Model;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Core.Tracing.Enum;
using Utilities;
using Utilities.ThreadInvoke;
using Utilities.WPF.UI;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class PhoneBreakHomeViewModel : GuideViewModelBase
    {
        /// <summary>
        /// Written by the worker thread in OnCommandNext and read in its main-thread completion;
        /// null there means the read produced no model.
        /// </summary>
        SamRomModel samRomModel;

        /// <summary>
        /// Built once in the constructor; the same instance is handed to phoneParameter on each
        /// visit and again after a successful ROM read.
        /// </summary>
        private DataCategoryBase categoryRoot;
        public DataCategoryBase CategoryRoot
        {
            get { return categoryRoot; }
            set { SetProperty(ref categoryRoot, value); }
        }

        /// <summary>
        /// Kept current by CategoryRoot_CheckChangedEvent and OnCheckedChanged, and recomputed on
        /// each arrival.
        /// </summary>
        private bool isNextButtonEnabled = false;

        public bool IsNextButtonEnabled
        {
            get { return isNextButtonEnabled; }
            set { SetProperty(ref isNextButtonEnabled, value); }
        }

        /// <summary>
        /// Rebuilt on every OnNavigatedTo; its link command opens the support dialog.
        /// </summary>
        private TextBlock _furtherSupportText;
        public TextBlock FurtherSupportText
        {
            get { return _furtherSupportText; }
            set { SetProperty(ref _furtherSupportText, value); }
        }

        /// <summary>
        /// True while the ROM worker runs; OnCommandNext returns at once while it is set, so
        /// repeated clicks cannot start a second read.
        /// </summary>
        private bool isLoading = false;
        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        public DelegateCommand CommandNext { get; private set; }
        
        /// <summary>
        /// The tree is built here so it exists before the first OnNavigatedTo hands it to
        /// phoneParameter.
        /// </summary>
        public PhoneBreakHomeViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);
            CreateSupportDataItem();
        }
        #region - Command Methods -
        #region OnCommandNext

        private void OnCommandNext()
        {
            if (isLoading) return;
            // The cast assumes the module parameter is an ExtractModuleParameter. adbDevice is
            // cleared so that only the Samsung adb branch below sets it.
            ExtractModuleParameter extractParameter = ModuleParameter as ExtractModuleParameter;
            extractParameter.adbDevice = null;
            #region 引導流程統計

            StringBuilder sb = new StringBuilder();
            // Appends each checked child's CategoryType followed by a comma; with two children
            // checked the builder holds two entries and a trailing comma.
            foreach (var item in CategoryRoot.Child)
            {
                if (item.IsChecked == true)
                {
                    sb.Append(string.Format("{0},", (item as Module.Base.Model.DataDisplayed.DataCategoryBase).CategoryType));
                }
            }

            // Drops the trailing comma. This needs at least one checked child, because an empty
            // builder would make Remove start at -1; Next is only enabled while some category is
            // checked.
            string content = sb.ToString().Remove(sb.Length - 1, 1);

            (ModuleParameter as ExtractModuleParameter).SelectedTypeString = content;

            // Sends a tracking click whose label is the comma-joined category list.
            ModuleParameter.SubmitAction(
                EventAction.Click,
                TrackingLableType.Extract,
                "Click",
                content);

            #endregion
            #region 未连接设备提示
            // The connect dialog is opened, but execution still falls through to the device
            // branches below.
            if (AndroidConnect.Instance.IsHasUsbDevice == false)
            {
                
                OpenDialogWindow(DialogWindowName.ConnectDeviceWindow);
            }
            #endregion
            // Describes the front page as the page to return to, and is registered under
            // EnterRecoveryModule for the next view.
            GuideParameter param = new GuideParameter()
            {
                PreRegionName = RegionNames.ExtractSwitchFunction,
                PreViewName = NavigationName.Extract_FrontPage,
                BrandEnum = BrandEnum.Not
            };
            AddNavigateParameter(NavigationParameter.EnterRecoveryModule, param);

            // 已经匹配推荐型号，直接跳转到三星修复引导流程界面
            if (AndroidConnect.Instance.IsHasSamsungDevice)
            {
                // When the single adb device check fails, the click ends with no navigation.
                if (!CheckIsConnectedSignleAdbDevice())
                    return;
                // Only this branch fills adbDevice; the USB branch fills usbDevice instead.
                extractParameter.adbDevice = AndroidConnect.Instance.GetSamsungDevice;
                RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.ExtractBrokenSelection);
            }
            else if (AndroidConnect.Instance.IsHasUsbSamsungDevice)
            {


                // Set before the worker starts so the guard at the top blocks clicks until the
                // completion clears it.
                IsLoading = true;
                // A model read on an earlier click must not stand for this read, which may fail.
                samRomModel = null;
                // 开始后台运行流水完成整机修复配置线程

                FunctionInvoke.InvokeByThread(delegate
                    {

                        // The worker installs the Samsung driver for the device's VID and PID,
                        // then reads the ROM model, passing whether the device is in flash mode.
                        UsbDevice usbDevice = AndroidConnect.Instance.GetSamsungUsbDevice;

                        Core.AndroidConnect.New.DeviceConnection.Instance.InstallSamsungDriver(usbDevice.VID, usbDevice.PID);

                        GetMTPRomInfo samsungRomService = new GetMTPRomInfo();
                        samRomModel = samsungRomService.GetSamsungRomModel(AndroidConnect.Instance.IsFlashMode());
                    },
                    "Get_MTP_RomInfo",
                    delegate(string errorEvent)
                    {
                        
                    },
                    delegate(bool result)
                    {
                        #region 执行等待线程

                        // The completion hops back to the main thread because it changes bound
                        // properties and navigates.
                        FunctionInvoke.InvokeByMainThread(delegate
                            {
                                IsLoading = false;

                                // On success, the USB device, ROM model and category tree are
                                // stored in phoneParameter before navigating; a null model sends
                                // the user to manual code input.
                                if (samRomModel != null)
                                {
                                    // 获取ROM成功
                                    extractParameter.usbDevice = AndroidConnect.Instance.GetSamsungUsbDevice;
                                    extractParameter.phoneParameter.SamRomModel = samRomModel;
                                    extractParameter.phoneParameter.CategoryRoot = categoryRoot;
                                    RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.ExtractBrokenSelection);
                                }
                                else
                                {
                                    RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_InputSamCode);
                                }
                            });

                        #endregion
                    });
            }
            // 连接了非推荐品牌机型
            else if (AndroidConnect.Instance.IsHasNotSamsungDevice)
            {
                // A connected non-Samsung device only gets an OK dialog and stays on this page.
                OpenConfirmationWindow(GetResourceValue("Bypass_Error_Message_Device"), ConfirmWindowButtonType.OK);
            }
            else
            {
                // With no device found, the guide parameter is registered again and the user types
                // the code by hand.
                AddNavigateParameter(NavigationParameter.EnterRecoveryModule, param);
                RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_InputSamCode);
            }
        }
        #endregion

        #endregion

        #region - Overrids Methods -

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Passes true to AndroidConnect's Samsung driver status switch on each arrival.
            AndroidConnect.Instance.ChangeCheckSamsungDriverStatus(true);
            // The back button is hidden here while Home is shown and enabled.
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;


            ModuleParameter.NavigationBarVM.IsShowHomeButton = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;

            (ModuleParameter as ExtractModuleParameter).phoneParameter = new PhoneParameter();
            (ModuleParameter as ExtractModuleParameter).phoneParameter.CategoryRoot = categoryRoot;
            // Reports page entry for tracking.
            ModuleParameter.SubmitAction(EventAction.Enter);

            // Next is cleared and then recomputed from the root's current check state on the next
            // lines.
            IsNextButtonEnabled = false;
            // Re-enables function buttons; RepairSystemBrandViewModel publishes false on arrival.
            GetEvent<FunctionButtonEnabledChanged<bool>>().Publish(true);
            CategoryRoot_CheckChangedEvent(new SelectionChagedArg() { Data = categoryRoot });
            // Builds the clickable support note from resource strings and a brush.
            FurtherSupportText =  UITool.CreateClickTextBlock(
                    GetResourceValue("PhoneBreak_Note_Tip2"),
                    GetBrushValue("Brush_Foreground_Explian"),
                    "XXXX",
                    GetResourceValue("PhoneBreak_Note_Link"),
                    new DelegateCommand(() =>
                    {
                        // Opens the support dialog with the arguments 0 and false.
                        OpenSupportDialogWindow(0, false);
                    }),

                "StyleFontButton",
                    new Thickness(0)
                    );

                         
        }
        #endregion

        #region - Methods -


        /// <summary>
        /// Adds 13 categories, each parented to the root, marked as a child, checked and hooked to
        /// OnCheckedChanged. The root is then checked and its check-change handling registered,
        /// only after all children exist.
        /// </summary>
        private void CreateSupportDataItem()
        {
            //创建整个树根节点
            CategoryRoot = new DataCategoryBase(DataCategory.All, false, false);
            CategoryRoot.CheckChangedEvent += CategoryRoot_CheckChangedEvent;
            //创建支持的类别
            var supportType = new List<DataCategory>()
            {
                DataCategory.Contacts,
                DataCategory.Messages,
                DataCategory.CallHistory,
                DataCategory.Photos,
                DataCategory.Videos,
                DataCategory.Music,
                DataCategory.Audios,
                DataCategory.Calendar,
                DataCategory.Notes,
                DataCategory.Apps,
                DataCategory.WhatsApp_WhatsApp,
                DataCategory.WhatsApp_Media,
                DataCategory.WhatsApp_Calls,
            };
            foreach (var item in supportType)
            {
                var dataItem = new DataCategoryBase(item, false, false);
                dataItem.Parent = CategoryRoot;
                dataItem.IsAsChildren = true;
                dataItem.IsChecked = true;
                dataItem.RegistCheckedChangedEvent(OnCheckedChanged);
                CategoryRoot.Child.Add(dataItem);
            }
            CategoryRoot.IsChecked = true;
            CategoryRoot.RegistCheckChangedEvent();
        }

        /// <summary>
        /// 只有当类目选定时，才能开始repair
        /// </summary>
        /// <param name="arg"></param>
        private void CategoryRoot_CheckChangedEvent(Module.Base.Model.SelectionChagedArg arg)
        {
            // Only an explicit false disables Next; both true and null enable it.
            IsNextButtonEnabled = (arg.Data.IsChecked != false);
        }

        private void OnCheckedChanged(Module.Base.Model.DataDisplayed.DataItemBase item)
        {
            // Enabled while any child is exactly true.
            IsNextButtonEnabled = CategoryRoot.Child.Any(j => j.IsChecked == true);
        }

        #endregion
    }
}
