/*
 * Drives the page shown after a ROM download ends, whether it succeeded or failed. On arrival
 * InitUI chooses the texts, the animation and the feedback type from the shared parameter's
 * transfer flag. After a failure the left button toggles IsRetry and goes back. After a success it
 * submits a tracking event and checks registration. Four brands then get a background device check
 * that leads to flashing, the flash guide or a tip. Other brands go straight to the guide. Going
 * back clears both ROM models and returns to the repair home view.
 */
using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Complete;
using Module.Repair.Model;
using Project.Enums.Control;
using Project.Enums.Data;
using System;
using Utilities.ThreadInvoke;
using static Module.Base.Model.Parameter.GuideParameter;

namespace Module.Repair.ViewModel
{
    public class DownloadAndroidRomCompleteViewModel : CompletedBaseViewModel
    {
        public override void OnCommandLeftButton()
        {
            // A direct cast, so a parameter of any other type throws InvalidCastException here.
            RepairModuleParameter repairModuleParameter = (RepairModuleParameter)ModuleParameter;
            if (!ModuleParameter.IsTransferSuccess)
            {
                // IsRetry is flipped, not set: a first failure makes it true, a second failure in
                // a row makes it false again.
                repairModuleParameter.IsRetry = !repairModuleParameter.IsRetry;
                this.OnBack();
                return;
            }
            // This page is named as the previous step and the flash page as the next step; the
            // four-brand branch below sets further fields on it.
            GuideParameter guideParameter = new GuideParameter()
            {
                PreRegionName = RegionNames.Repair_MainView,
                PreViewName = NavigationName.Repair_DownloadAndroidRomCompleteView,
                NextRegionName = RegionNames.Repair_MainView,
                NextViewName = NavigationName.Repair_FlashRomView,
            };
            AddNavigateParameter(NavigationParameter.GuideData, guideParameter);
            //埋点
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.RepairFlashRom, TrackingLableType.RepairBrand, $"Click", $"{repairModuleParameter.DeviceBrand}");

            // When the registration check returns false the method stops here, after the tracking
            // event has already been submitted.
            if (!CheckIsRegisted(PageType.Login_To_Repair, "", true))
            {
                return;
            }

            switch (repairModuleParameter.DeviceBrand)
            {
                case BrandEnum.Xiaomi:
                case BrandEnum.Redmi:
                case BrandEnum.Indian:
                case BrandEnum.Motorola:
                    // LeftLoading stops a second click from starting another device check while
                    // one is still running.
                    if (LeftLoading) return;
                    guideParameter.IsFixXiaomi = true;
                    guideParameter.BrandEnum = repairModuleParameter.DeviceBrand;
                    LeftLoading = true;
                    // Home and Back stay disabled until the completion callback turns them back
                    // on, whatever the check found.
                    ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
                    ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
                    bool hasFlashModeDevice = false;
                    bool onlyOneDevice = false;
                    // The device check runs through FunctionInvoke on another thread; its two
                    // results reach the completion callback through the captured locals.
                    FunctionInvoke.InvokeByThread(() =>
                    {
                       hasFlashModeDevice = Service.Android.Fix.FixM.Instance.CheckFlashModeDevice(out onlyOneDevice);
                    }, "", null, (final) =>
                    {
                        LeftLoading = false;
                        ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
                        ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
                        // The checks run in order: a flash-mode device goes straight to flashing;
                        // otherwise onlyOneDevice leads to the flash guide; anything else shows a
                        // confirmation tip and the user stays on this page.
                        if (hasFlashModeDevice)
                        {
                            base.RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_FlashRomView);
                            return;
                        }
                        else if (onlyOneDevice)
                        {
                            base.RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_RepairFeatureView);
                            return;
                        }
                        else
                        {
                            base.OpenConfirmationWindow(GetResourceValue("Fix_System_Xiaomi_MoreDevice_Tip"));
                        }
                    });
                    break;
                default:
                    // Other brands skip the device check and go directly to the flash guide page.
                    base.RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_RepairFeatureView);
                    break;
            }

            
        }

        public override void OnCommandRightButton()
        {

        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
        }
        private void InitUI()
        {
            // The transfer flag chooses both the texts and the button label; on failure the button
            // reads Retry, which matches the retry branch in OnCommandLeftButton.
            if (ModuleParameter.IsTransferSuccess)
            {
                this.CompleteTitle = base.GetResourceValue("Pepair_Download_Rom_Complete_Title");
                this.CompleteTip = base.GetResourceValue("Pepair_Download_Rom_Complete_Tip");
                this.YesConnect = base.GetResourceValue("Pepair_Download_Rom_Complete_StartRepair");
            }
            else
            {
                this.CompleteTitle = base.GetResourceValue("Repair_Download_Rom_Failed_Title");
                this.CompleteTip = base.GetResourceValue("Repair_Download_Rom_Failed_Tip");
                this.YesConnect = base.GetResourceValue("Button_Retry");
            }
            ShowNoContent = false;
            // The animation receives the same flag, so it shows the success or failure state that
            // matches the texts.
            CompleteAnimation = new AnimationDownloadFirmwareCompleteView(ModuleParameter.IsTransferSuccess);
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            // Only a failed download registers the failed-ROM-download feedback window type.
            if (!ModuleParameter.IsTransferSuccess)
            {
                AddDialogWindowParameter(DialogWindowParameter.FeedBackWindowType, FeedBackWindowType.FailDownloadRom);
            }
        }

        /// <summary>
        /// Both ROM models are cleared before returning home, so they no longer hold this
        /// download's ROM choice.
        /// </summary>
        public override void OnGoBackEvent()
        {
            (ModuleParameter as RepairModuleParameter).SamRomModel = null;
            (ModuleParameter as RepairModuleParameter).WebSamRomModel = null;
            this.RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_HomeView);
        }
    }
}
