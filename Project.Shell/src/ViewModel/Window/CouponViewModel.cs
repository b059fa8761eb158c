using System.Windows;
using System.Windows.Media;

using Prism.Commands;
using Prism.Services.Dialogs;

using Core.Tracing;
using Core.Tracing.Enum;
using Core.Tracing.GA4;

using Module.Base.ViewModel.DialogWindow;
using Project.Enums.Control;
using Utilities.TWeb;
using Utilities.WPF.UI;
using Module.Base.ViewModel;

namespace Project.Shell.ViewModel.Window
{
    public class CouponViewModel : DialogWindowBase
    {
        #region Property

        private string _couponString;

        public string CouponString
        {
            get { return _couponString; }
            set { SetProperty(ref _couponString, value); }
        }

        private object _bottomNote;

        public object BottomNote
        {
            get { return _bottomNote; }
            set { SetProperty(ref _bottomNote, value); }
        }

        private CornerRadius _borderCornerRadius;

        public CornerRadius BorderCornerRadius
        {
            get { return _borderCornerRadius; }
            set { SetProperty(ref _borderCornerRadius, value); }
        }

        #endregion

        #region Command

        public DelegateCommand BuyNowCommand { get; set; }
        public DelegateCommand ExitCommand { get; set; }

        #endregion

        public CouponViewModel()
        {
            base.CloseButtonColor = (Brush)(new BrushConverter()).ConvertFrom("#CCFFFFFF");
            base.CloseButtonHoverColor = (Brush)(new BrushConverter()).ConvertFrom("#FFFFFF");
            base.CloseButtonPressColor = (Brush)(new BrushConverter()).ConvertFrom("#CCFFFFFF");
            base.IsShowTitle = Visibility.Collapsed;

            BuyNowCommand = new DelegateCommand(OnBuyNow);
            ExitCommand = new DelegateCommand(OnExit);

            int borderCornerRadius = GA4Service.Instance.OSVersion.Contains("Windows11") ? 8 : 0;

            BorderCornerRadius = new CornerRadius(borderCornerRadius);
        }

        #region Event

        private void OnExit()
        {
            string feature = "Homepage";
            switch (ViewModelBase.CurrentModuleName)
            {
                case NavigationName.RecoverIndex:
                    feature = "Recover";
                    break;
                case NavigationName.ExtractIndex:
                    feature = "Extract";
                    break;
                case NavigationName.RepairIndex:
                    feature = "Repair";
                    break;
                case NavigationName.Reinstall:
                    feature = "Reinstall";
                    break;
                case NavigationName.Unlock:
                    feature = "Unlock";
                    break;
                case NavigationName.Bypass:
                    feature = "Bypass";
                    break;
                case NavigationName.Clean:
                    feature = "Clean";
                    break;
                case NavigationName.DataManage:
                    feature = "Manage";
                    break;
                default:
                    feature = "Other";
                    break;
            }

            TracingUserAction.Instance.SubmitAction(EventCategory.UserAction, EventAction.NoThanks, feature);

            CloseDialog(true);
        }

        private void OnBuyNow()
        {
            string feature = "Homepage";
            switch (ViewModelBase.CurrentModuleName)
            {
                case NavigationName.RecoverIndex:
                    feature = "Recover";
                    break;
                case NavigationName.ExtractIndex:
                    feature = "Extract";
                    break;
                case NavigationName.RepairIndex:
                    feature = "Repair";
                    break;
                case NavigationName.Reinstall:
                    feature = "Reinstall";
                    break;
                case NavigationName.Unlock:
                    feature = "Unlock";
                    break;
                case NavigationName.Bypass:
                    feature = "Bypass";
                    break;
                case NavigationName.Clean:
                    feature = "Clean";
                    break;
                case NavigationName.DataManage:
                    feature = "Manage";
                    break;
                default:
                    feature = "Other";
                    break;
            }

            TracingUserAction.Instance.SubmitAction(EventCategory.UserAction, EventAction.BuyNowPageCouponFeature, feature);

            WebTool.OpenWebPage(GetResourceValue("URL_Coupon") + "&swid=12");

            CloseDialog(false);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            string feature = "Homepage";
            switch (ViewModelBase.CurrentModuleName)
            {
                case NavigationName.RecoverIndex:
                    feature = "Recover";
                    break;
                case NavigationName.ExtractIndex:
                    feature = "Extract";
                    break;
                case NavigationName.RepairIndex:
                    feature = "Repair";
                    break;
                case NavigationName.Reinstall:
                    feature = "Reinstall";
                    break;
                case NavigationName.Unlock:
                    feature = "Unlock";
                    break;
                case NavigationName.Bypass:
                    feature = "Bypass";
                    break;
                case NavigationName.Clean:
                    feature = "Clean";
                    break;
                case NavigationName.DataManage:
                    feature = "Manage";
                    break;
                default:
                    feature = "Other";
                    break;
            }

            TracingUserAction.Instance.SubmitAction(EventCategory.UserAction, EventAction.CouponPopUP, feature);

            CouponString = parameters.GetValue<string>(DialogWindowParameter.text.ToString());

            BottomNote = UITool.CreateClickTextBlock(GetResourceValue("Coupon_Note"),
                                                     (Brush)(new BrushConverter()).ConvertFrom("#B3FFFFFF"),
                                                     "{0}",
                                                     Resource.Utilities.ResourceManager.GetResourceValue("Button_Still_Exit"),
                                                     ExitCommand,
                                                     "StyleWhiteFontButton",
                                                     new System.Windows.Thickness(0, 0, 0, -5));
        }

        #endregion
    }
}
