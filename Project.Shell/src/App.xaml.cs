using Module.Base.Utilities;
using Module.Base.View.Guide;
using Module.Base.View.Limit;
using Module.Base.View.Preferences;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Base.ViewModel.DialogWindow.Activation.Preferences;
using Module.Base.ViewModel.Limit;
using Module.DeviceManager;
using Module.Extract;
using Module.Recover;
using Module.Repair;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Unity;
using Project.AndroidData.Connect.Enums;
using Project.Enums.Control;
using Project.Events;
using Project.Shell.Utilities;
using Project.Shell.Utilities.UpdateConfig;
using Project.Shell.View;
using Project.Shell.View.AndroidGuide;
using Project.Shell.View.Window;
using Project.Shell.ViewModel.AndroidGuide;
using Project.Shell.ViewModel.Window;
using Resource.Utilities;
using Service.Android.Connection;
using Service.DllResSvrLibrary;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Utilities.Config;
using Utilities.ThreadInvoke;

namespace Project.Shell
{
    /// <summary>
    /// The program's start. The base builds the container and sets ServiceLocator, registers the
    /// event aggregator, region manager and dialog service, then calls RegisterTypes, CreateShell
    /// and OnInitialized in that order.
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// The main window's content region.
        /// </summary>
        public const string MainRegion = "MainRegion";

        /// <summary>
        /// The module containers the start loads: each registers its pages, dialogs and services.
        /// </summary>
        private readonly IModule[] _modules = { new ModuleContainerRepair(), new ModuleContainerExtract(), new ModuleContainerRecover(), new ModuleContainerDeviceManager() };

        protected override void OnStartup(StartupEventArgs e)
        {
            FunctionInvoke.MainContext = new DispatcherSynchronizationContext(Dispatcher);
            base.OnStartup(e);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<DialogWindowTool, DialogWindowTool>();
            containerRegistry.RegisterSingleton<IRegisterService, RegisterService>();

            LanguageSwitchTool.Instance.SetLanguage(ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.LanguageSetting_default));
            Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/Resource.Utilities;component/src/Style/Brush.xaml")
            });

            containerRegistry.RegisterForNavigation<MainView>(NavigationName.ModuleEntry_HomePage);
            containerRegistry.RegisterForNavigation<StepGuideView, StepGuideViewModel>(NavigationName.StepGuideView);

            // The free-use limit and activation dialog, and the licence preferences.
            containerRegistry.RegisterDialog<MainLimitView, MainLimitViewModel>(DialogWindowName.MainLimit.ToString());
            containerRegistry.RegisterDialog<PrefernecesView, PrefernecesViewModel>(DialogWindowName.Preferences.ToString());

            containerRegistry.RegisterDialog<CouponView, CouponViewModel>(DialogWindowName.CouponWindow.ToString());
            containerRegistry.RegisterDialog<SwitchLanguageView, SwitchLanguageViewModel>(DialogWindowName.SwitchLanguageWindow.ToString());
            containerRegistry.RegisterDialog<ExportFomatView, ExportFomatViewModel>(DialogWindowName.ExportFomatWindow.ToString());
            containerRegistry.RegisterDialog<CheckUpdateView, CheckUpdateViewModel>(DialogWindowName.CheckUpdateWindow.ToString());
            containerRegistry.RegisterDialog<UpdateView, UpdateViewModel>(DialogWindowName.UpdateWindow.ToString());
            containerRegistry.RegisterDialog<SelectSamsungProcessView, SelectSamsungProcessViewModel>(DialogWindowName.SelectSamsungProcessWindow.ToString());
            containerRegistry.RegisterDialog<TrustAndroidView, TrustAndroidViewModel>(DialogWindowName.TrustAndroidWindow.ToString());
            containerRegistry.RegisterDialog<SelectBrandView, SelectBrandViewModel>(DialogWindowName.ConnectDeviceWindow.ToString());

            // The modules' pages, dialogs and services.
            foreach (IModule module in _modules)
            {
                module.RegisterTypes(containerRegistry);
            }
        }

        protected override Window CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        /// <summary>
        /// Shows the home page in the main window's region, then the window, and starts watching
        /// for phones.
        /// </summary>
        protected override void OnInitialized()
        {
            foreach (IModule module in _modules)
            {
                module.OnInitialized(Container);
            }
            Container.Resolve<IRegionManager>().RequestNavigate(MainRegion, NavigationName.ModuleEntry_HomePage);
            // Activated (no exit coupon) while the licence store, once synced with the licence
            // server in the background, holds an active product.
            IRegisterService registerService = Container.Resolve<IRegisterService>();
            FunctionInvoke.InvokeByThread(() =>
            {
                registerService.SyncRegisterInfo();
                ConfigTool.Instance.IsActivated = registerService.GetAllProduct().Any(p => string.IsNullOrEmpty(p.LimitStr));
            }, "SyncRegisterInfo");
            Container.Resolve<IEventAggregator>().GetEvent<FeatureActivatedEvent>().Subscribe(info => ConfigTool.Instance.IsActivated = info.Features.Count > 0);
            base.OnInitialized();
            // A phone waiting for USB debugging to be allowed opens the trust dialog.
            AndroidConnect.Instance.DeviceConnectingMessageEvent += (type, device) =>
            {
                if (type == ConnectMessageType.Unauthorized)
                    FunctionInvoke.InvokeByMainThread(() => DialogWindowTool.Instance.OpenDialogWindow(DialogWindowName.TrustAndroidWindow, null, DialogWindowName.TrustAndroidWindow.ToString(), false));
            };
            AndroidConnect.Instance.MonitorConnection();
#if DEBUG
            new GAWindow().Show();
#endif
            CheckUpdate(false);
        }

        /// <summary>
        /// Reads the update data from the update server in the background. When it offers a version
        /// newer than this one (and not skipped, unless asked from the menu) the prompt opens, and
        /// its "update" opens the update dialog; asked from the menu, no newer version is said so.
        /// </summary>
        internal static void CheckUpdate(bool isFromMenu)
        {
            FunctionInvoke.InvokeByThread(() =>
            {
                if (!new ConfigManager().LoadConfig())
                    return;
                string skipped = isFromMenu ? null : ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.Update_SkipVersion);
                bool hasNewVersion = AutoUpdate.Instance.HasNewVersion(Assembly.GetEntryAssembly().GetName().Version, skipped);
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    if (!hasNewVersion)
                    {
                        if (isFromMenu)
                            MessageBox.Show(ResourceManager.GetResourceValue("MSG_App_LatestVersion"));
                    }
                    else if (DialogWindowTool.Instance.OpenDialogWindow(DialogWindowName.CheckUpdateWindow, null, DialogWindowName.CheckUpdateWindow.ToString(), true).Result)
                    {
                        DialogWindowTool.Instance.OpenDialogWindow(DialogWindowName.UpdateWindow, null, DialogWindowName.UpdateWindow.ToString(), true);
                    }
                });
            }, "CheckUpdate");
        }
    }
}
