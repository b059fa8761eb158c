/*
 * Shows the outcome of a flash. IsTransferSuccess, read once on navigation, picks the success or
 * failure title, tip, button text and animation. A failure also queues the RepairFailed feedback
 * dialog. The left button clears the chosen rom models and returns to the repair home, and the
 * share commands add a tracking event after the base behaviour.
 */
using Module.Base.View.Animation;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Data;
using Core.Tracing.Enum;
using Project.AndroidData.Connect;
using Service.Android.Connection;
using Module.Base.Model.Parameter;
using Module.Repair.Model;

namespace Module.Repair.ViewModel
{
    public class FlashRomCompleteViewModel : Module.Base.ViewModel.Complete.CompletedBaseViewModel
    {
        /// <summary>
        /// Both the download page's no-URL path and this button clear SamRomModel and
        /// WebSamRomModel before going to Repair_Home.
        /// </summary>
        public override void OnCommandLeftButton()
        {
            (this.ModuleParameter as RepairModuleParameter).SamRomModel = null;
            (this.ModuleParameter as RepairModuleParameter).WebSamRomModel = null;
            this.RequestNavigate(RegionNames.Repair_MainView, Project.Enums.Control.NavigationName.Repair_Home);
        }

        /// <summary>
        /// The right button does nothing on this page.
        /// </summary>
        public override void OnCommandRightButton()
        {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            this.InitUI();
        }

        private void InitUI()
        {
            // The same flag is read again below for the animation, so text and animation always
            // agree.
            if (this.ModuleParameter.IsTransferSuccess)
            {
                this.CompleteTitle = this.GetResourceValue("Pepair_Flash_Rom_Complete_Title");
                this.CompleteTip = this.GetResourceValue("Pepair_Flash_Rom_Complete_Tip");
                this.YesConnect = this.GetResourceValue("Pepair_Flash_Rom_Complete_Done");
            }
            else
            {
                this.CompleteTitle = this.GetResourceValue("Pepair_Flash_Rom_Failed_Title");
                this.CompleteTip = this.GetResourceValue("Pepair_Flash_Rom_Failed_Tip");
                this.YesConnect = this.GetResourceValue("Pepair_Flash_Rom_Failed_Restart");
            }
            // Home was disabled by the download and flash pages and is enabled again here.
            this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            this.ShowNoContent = false;
            
            if (this.ModuleParameter.IsTransferSuccess)
            {
                this.CompleteAnimation = new AnimationFinishedSuccessView();
            }
            else
            {
                this.CompleteAnimation = new AnimationFinishedFailedView();
                // The RepairFailed feedback window parameter is added only on failure.
                this.AddDialogWindowParameter(DialogWindowParameter.FeedBackWindow, FeedBackWindowType.RepairFailed);
            }
        }

        protected override void OnCommandFacebookShare()
        {
            base.OnCommandFacebookShare();
            // Tracked after the base share, with the label value "Fix OS"; the Twitter command
            // does the same.
            this.ModuleParameter.SubmitAction(EventCategory.Share, EventAction.Share_On_Facebook, TrackingLableType.Share, "Fix OS");
        }

        protected override void OnCommandTwitterShare()
        {
            base.OnCommandTwitterShare();
            this.ModuleParameter.SubmitAction(EventCategory.Share, EventAction.Share_On_Twitter, TrackingLableType.Share, "Fix OS");
        }
    }
}
