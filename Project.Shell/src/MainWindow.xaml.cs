using CommonServiceLocator;
using CustomControls.Controls;
using Module.Base.Activity.Enum;
using Module.Base.Activity.Model;
using Module.Base.Utilities;
using Prism.Events;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using Project.Events;
using Project.Shell.Utilities.UpdateConfig;
using Project.Shell.View;
using Resource.Utilities;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Utilities.WPF.UI;
using Window = CustomControls.Controls.Window;

namespace Project.Shell
{
    public partial class MainWindow : Window
    {
        #region Fields

        private IEventAggregator _iEvent = ServiceLocator.Current.GetInstance<IEventAggregator>();

        private GoogleTest gaWindow;

        #endregion Fields

        #region Constructors

        public MainWindow()
        {
            InitializeComponent();
#if DEBUG
            gaWindow = new GoogleTest();
            gaWindow.Show();
#endif
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<EventGetSupportPosition>().Subscribe(OnGetSupportPosition);
        }

        #endregion Constructors

        #region Methods

        private void OnGetSupportPosition(Action<Func<Rect>> callback)
        {
            callback.Invoke(() =>
            {
                var pos = SupportPanel.TranslatePoint(new Point(), this);
                if (this.FlowDirection == FlowDirection.LeftToRight)
                    return new Rect(pos.X, pos.Y, SupportPanel.ActualWidth, SupportPanel.ActualHeight);
                else
                    return new Rect(this.ActualWidth - pos.X, pos.Y, SupportPanel.ActualWidth, SupportPanel.ActualHeight);
            });
        }

        private void MenuBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btn = (System.Windows.Controls.Button)sender;
            menu.DataContext = btn.DataContext;
            menu.PlacementTarget = btn;
            menu.IsOpen = true;
        }

        private void LanguageMenu_Click(object sender, RoutedEventArgs e)
        {
            OpenMenuDialog(DialogWindowName.SwitchLanguageWindow, new DialogParameters());
        }

        private void ExportSettingMenu_Click(object sender, RoutedEventArgs e)
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Add("IsMenuConfig", "true");
            OpenMenuDialog(DialogWindowName.ExportFomatWindow, parameters);
        }

        private void ActivationMenu_Click(object sender, RoutedEventArgs e)
        {
            DialogParameters parameters = new DialogParameters();
            parameters.Add(DialogWindowParameter.LimitPageMode.ToString(), new LimitPageMode { FromPage = PageType.Activate, OpenFrom = OpenFrom.Menu, FunctionModel = FunctionModel.None });
            OpenMenuDialog(DialogWindowName.MainLimit, parameters);
        }

        private void PreferencesMenu_Click(object sender, RoutedEventArgs e)
        {
            OpenMenuDialog(DialogWindowName.Preferences, new DialogParameters());
        }

        private void CheckUpdateMenu_Click(object sender, RoutedEventArgs e)
        {
            App.CheckUpdate(true);
        }

        private void OpenMenuDialog(DialogWindowName name, DialogParameters parameters)
        {
            DialogWindowTool.Instance.OpenDialogWindow(name, parameters, name.ToString(), true);
        }

        private void CustomWindow_Activated(object sender, EventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                ServiceLocator.Current.GetInstance<IEventAggregator>()
                    .GetEvent<WindowActivated>().Publish();
            });
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            (PresentationSource.FromVisual(this) as HwndSource).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (global::Utilities.Config.ConfigTool.Instance.IsSendWindowHookMsg)
                _iEvent.GetEvent<FlashEvent>().Publish(new FlashEventData { msg = msg, wParam = wParam, lParam = lParam });
            return IntPtr.Zero;
        }

        private void IButtonBase_Loaded(object sender, RoutedEventArgs e)
        {
            UITool.Clip(sender as FrameworkElement, new CornerRadius(5), 0);
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<EventKeyDown>().Publish(e);
        }

        private void SupportPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<EventSupportButtonChanges>().Publish(true);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            var couponDict = AutoUpdate.Instance.CouponDict;
            if (couponDict == null)
                return;
            var cultureName = LanguageSwitchTool.Instance.GetCurrentCultureName();
            cultureName = cultureName == "ja" ? "jp" : cultureName;
            var isActivated = global::Utilities.Config.ConfigTool.Instance.IsActivated;
            if (couponDict.ContainsKey(cultureName) && !isActivated)
            {
                DialogParameters parameters = new DialogParameters();
                parameters.Add(DialogWindowParameter.text.ToString(), couponDict[cultureName]);
                e.Cancel = !DialogWindowTool.Instance.OpenDialogWindow(DialogWindowName.CouponWindow, parameters, DialogWindowName.CouponWindow.ToString(), true).Result;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (gaWindow != null)
                gaWindow.Close();
        }

        #endregion Methods
    }
}
