/*
 * Base view model for the screen shown when an operation finishes. On navigation in, it re-enables
 * buttons and reads the totals from the ResultDataManager singleton. It then derives the failure
 * count and picks a success or failure animation. For some modules it also starts a named timer
 * whose callback opens the support dialog. Subclasses supply the left and right button actions.
 * The timer "Module_Recover_Complete" and the RequestCanGoHomeEvent subscription are shared by
 * OnNavigatedTo, the go-home handler and OnNavigatedFrom; the last two both stop the timer, and
 * OnNavigatedFrom also clears the stored result record.
 */
using Module.Base.Utilities;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Project.Enums.Application;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Events.EnableChanged;
using System;
using System.Linq;
using System.Reflection;
using System.Web;
using Project.Enums;
using Utilities.TWeb;
using Utilities.AppTool;

namespace Module.Base.ViewModel.Complete
{
    /// <summary>
    /// Abstract so that each completion screen decides what its two main buttons do, through
    /// OnCommandLeftButton and OnCommandRightButton.
    /// </summary>
    public abstract class CompletedBaseViewModel : Module.ModuleBase
    {
        #region 一 后台数据

        /// <summary>
        /// The counts are copied from ResultDataManager in OnNavigatedTo; the private setters mean
        /// only this class changes them.
        /// </summary>
        public double TotalCount
        {
            get;
            private set;
        }
        public double SuccessCount
        {
            get;
            private set;
        }
        /// <summary>
        /// Holds a derived value, total minus successes, rather than the raw count read from the
        /// manager.
        /// </summary>
        public double FailedCount
        {
            get;
            private set;
        }

        #endregion

        #region 二 UI属性

        private string completeTitle;
        public string CompleteTitle
        {
            get
            {
                return completeTitle;
            }
            set
            {
                SetProperty(ref completeTitle, value);
            }
        }

        private object completeTip;
        /// <summary>
        /// Accepts any object, so a view can bind either plain text or ready-made content.
        /// </summary>
        public object CompleteTip
        {
            get
            {
                return completeTip;
            }
            set
            {
                // A string is wrapped in a TextBlock using the "Brush_Foreground_Explian" brush
                // before it is stored, so the getter returns a UI element for string input; other
                // values are stored unchanged.
                if (value is string text)
                {
                    value = global::Utilities.WPF.UI.UITool.CreateTextBlock(text, GetBrushValue("Brush_Foreground_Explian"));
                }
                SetProperty(ref completeTip, value);
            }
        }

        private string yesConnect;
        public string YesConnect
        {
            get
            {
                return yesConnect;
            }
            set
            {
                SetProperty(ref yesConnect, value);
            }
        }

        private string noContent;
        public string NoContent
        {
            get
            {
                return noContent;
            }
            set
            {
                SetProperty(ref noContent, value);
            }
        }

        /// <summary>
        /// Starts true, so the "no" content shows unless a subclass hides it.
        /// </summary>
        private bool _showNoContent = true;

        public bool ShowNoContent
        {
            get { return _showNoContent; }
            set
            {
                SetProperty(ref _showNoContent, value);
            }
        }

        private string errorTipContent;
        public string ErrorTipContent
        {
            get
            {
                return errorTipContent;
            }
            set
            {
                SetProperty(ref errorTipContent, value);
            }
        }

        private bool showErrorTip;
        public bool ShowErrorTip
        {
            get
            {
                return showErrorTip;
            }

            set
            {
                SetProperty(ref showErrorTip, value);
            }
        }

        private object completeAnimation;
        public object CompleteAnimation
        {
            get
            {
                return completeAnimation;
            }
            set
            {
                SetProperty(ref completeAnimation, value);
            }
        }

        private bool leftLoading;
        public bool LeftLoading
        {
            get
            {
                return leftLoading;
            }
            set
            {
                SetProperty(ref leftLoading, value);
            }
        }

        private bool _showShareContent;
        public bool ShowShareContent
        {
            get
            {
                return _showShareContent;
            }
            set
            {
                SetProperty(ref _showShareContent, value);
            }
        }

        #endregion

        #region 三 UI命令
        
        public DelegateCommand CommandYes { get; set; }

        /// <summary>
        /// 单击此命令，恢复到主页面
        /// </summary>
        public DelegateCommand CommandNo { get; set; }

        public DelegateCommand CommandHelp { get; set; }

        public DelegateCommand CommandFacebookShare { get; set; }

        public DelegateCommand CommandTwitterShare { get; set; }

        #endregion

        #region 四 构造方法

        /// <summary>
        /// Binds each command to its handler; the left and right handlers are abstract, so they
        /// dispatch to the concrete subclass.
        /// </summary>
        public CompletedBaseViewModel()
        {
            this.CommandYes = new DelegateCommand(OnCommandLeftButton);
            this.CommandNo = new DelegateCommand(OnCommandRightButton);
            this.CommandHelp = new DelegateCommand(OnCommandHelp);
            this.CommandFacebookShare = new DelegateCommand(OnCommandFacebookShare);
            this.CommandTwitterShare = new DelegateCommand(OnCommandTwitterShare);
        }

        #endregion

        #region 五 命令方法

        public abstract void OnCommandLeftButton();

        public abstract void OnCommandRightButton();

        /// <summary>
        /// Opens the support dialog with SupportType.None; the "From:Function Failed" tag is passed
        /// only when IsAddSupportWindowFailedTrack returns true.
        /// </summary>
        public virtual void OnCommandHelp()
        {
            string text = "";
            if (this.IsAddSupportWindowFailedTrack() == true)
            {
                text = "From:Function Failed";
            }
            this.OpenSupportDialogWindow((int)SupportType.None, true, text);
        }

        protected virtual void OnCommandFacebookShare()
        {
            // The URL from resource "DK_Facebook_URL" is inserted as the u parameter exactly as
            // stored, with no encoding step here.
            WebTool.OpenWebPage(string.Format("https://www.facebook.com/sharer.php?u={0}", GetResourceValue("DK_Facebook_URL")));
        }

        protected virtual void OnCommandTwitterShare()
        {
            // The tweet text is URL-encoded so that spaces and ampersands stay inside the text
            // parameter; the URL resource is inserted as stored.
            string text = HttpUtility.UrlEncode(GetResourceValue("DK_Twitter_Text"));
            WebTool.OpenWebPage(string.Format("http://twitter.com/intent/tweet?&text={0}&url={1}", text, GetResourceValue("DK_Twitter_URL")));
        }

        #endregion

        #region 六 导航方法

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Publishes a ButtonEnabled event with IsEnable true before the base navigation logic
            // runs.
            EnableChangedModel model = new EnableChangedModel();
            model.ChangedType = EnableChangedType.ButtonEnabled;
            model.IsEnable = true;
            GetEvent<EnableChangedPublishEvent>().Publish(model);
            base.OnNavigatedTo(navigationContext);
            ShowShareContent = false;
            this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            this.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;

            this.TotalCount = ResultDataManager.Instance.TotalCount;
            this.SuccessCount = ResultDataManager.Instance.SuccessCount;
            this.FailedCount = ResultDataManager.Instance.FailedCount;
            // Logs the raw manager values before the failure count is adjusted below.
            this.WriteInfo($"transfer complete: {this.ModuleParameter.IsTransferSuccess}, total count({this.TotalCount}), success count({this.SuccessCount}), failed count({this.FailedCount})");

            // Overwrites the manager's failure count with the difference, clamped at zero. For
            // example, total 10 and success 7 give 3, and total 5 and success 8 give 0.
            this.FailedCount = Math.Max(this.TotalCount - this.SuccessCount, 0);
            // A skipped transfer always reports zero failures, whatever the counts.
            if (this.ModuleParameter.IsTransferSkiped == true)
            {
                this.FailedCount = 0;
            }
            // For WhatsApp restore, a run flagged as successful but with zero successes is treated
            // as failed. This writes back to the shared ModuleParameter, which the check below
            // then reads.
            if (ViewModelBase.CurrentModuleName == NavigationName.Backups_WhatsApp_Restore && this.ModuleParameter.IsTransferSuccess == true && this.SuccessCount == 0)
            {
                this.ModuleParameter.IsTransferSuccess = false;
            }
            if (this.ModuleParameter.IsTransferSuccess == true)
            {
                CompleteAnimation = new View.Animation.AnimationFinishedSuccessView();
            }
            else
            {
                CompleteAnimation = new View.Animation.AnimationFinishedFailedView();
            }
            // Only Data_Upgrade, Message_Delete and WhatsApp restore start the support timer, and
            // only after a failure; it is started with an interval argument of 3 and calls
            // OnTimerCallBack.
            switch (ViewModelBase.CurrentModuleName)
            {
                case NavigationName.Data_Upgrade:
                case NavigationName.Message_Delete:
                case NavigationName.Backups_WhatsApp_Restore:
                    {
                        if (this.ModuleParameter.IsTransferSuccess == false)
                        {
                            TimerCenter.Instance.StartTimer("Module_Recover_Complete", 3, OnTimerCallBack);
                        }
                    }
                    break;
                default:
                    break;
            }


            // Subscribed on every visit and removed again either by the handler itself or in
            // OnNavigatedFrom.
            this.ModuleParameter.RequestCanGoHomeEvent += ModuleParameter_RequestCanGoHomeEvent;
        }

        /// <summary>
        /// Unsubscribes itself and cancels the pending support prompt, then returns true, so
        /// leaving for home is never blocked by this screen.
        /// </summary>
        private bool ModuleParameter_RequestCanGoHomeEvent()
        {
            this.ModuleParameter.RequestCanGoHomeEvent -= ModuleParameter_RequestCanGoHomeEvent;
            TimerCenter.Instance.StopTimer("Module_Recover_Complete");
            return true;
        }

        void OnTimerCallBack(object sender, EventArgs e)
        {
            // Stops the named timer before opening the dialog, so this timer does not raise the
            // same prompt again.
            TimerCenter.Instance.StopTimer("Module_Recover_Complete");
            string text = "";
            if (this.IsAddSupportWindowFailedTrack() == true)
            {
                text = "From:Function Failed";
            }
            this.OpenSupportDialogWindow((int)SupportType.None, true, text);
        }

        /// <summary>
        /// Virtual so subclasses can change which modules tag the support request; by default only
        /// Message_Delete and Data_Upgrade return true.
        /// </summary>
        public virtual bool IsAddSupportWindowFailedTrack()
        {
            if (ViewModelBase.CurrentModuleName == NavigationName.Message_Delete ||
                ViewModelBase.CurrentModuleName == NavigationName.Data_Upgrade)
            {
                return true;
            }
            return false;
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Clears the shared result record so that the next completion screen does not read
            // stale counts.
            ResultDataManager.ClearRecord();
            this.ModuleParameter.RequestCanGoHomeEvent -= ModuleParameter_RequestCanGoHomeEvent;
            TimerCenter.Instance.StopTimer("Module_Recover_Complete");
            base.OnNavigatedFrom(navigationContext);
        }

        /// <summary>
        /// Helper for subclasses that opens the failed-reason dialog with an empty parameter.
        /// </summary>
        protected void OpenFailedReason()
        {
            this.OpenDialogWindow(DialogWindowName.Failed_Reason_Window, "", true);
        }
        #endregion
    }
}
