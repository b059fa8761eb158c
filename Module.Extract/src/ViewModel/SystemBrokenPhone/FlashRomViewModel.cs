/*
 * Runs the flashing step. On navigation it hooks the service's progress and completion events and
 * the device-disconnect event. It then runs StartTransfer on a worker thread to unpack and flash
 * the package path left by the download step. Progress steps are mapped onto parts of one bar:
 * Check 0 to 20, Verify 20 to 40, SendFiles 40 to 60 and Flash 60 to 100. The completion event
 * stores the outcome and moves to FlashRomComplete, while an unplug during the flash range sends
 * the user to ReinstallRomPathConfirm instead. Every handler added in OnNavigatedTo is removed in
 * OnNavigatedFrom.
 */
using System;
using Core.Samsung.Interface;
using Core.Samsung.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Transmisstion;
using Module.Extract.Model;
using Prism.Events;
using Prism.Regions;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Events;
using Module.Base.Model.Parameter.Navigate;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Service.Android.Connection;
using Module.Base.Utilities;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class FlashRomViewmodel : TransmissionBaseViewModel
    {

        private IEventAggregator _iEvent;
        private IFlashRomService _flashRomService;

        public FlashRomViewmodel(IEventAggregator iEvent,IFlashRomService flashRomService)
        {
            this._iEvent = iEvent;
            this._flashRomService = flashRomService;
        }

        /// <summary>
        /// A message is shown on every disconnect. The page is left only when progress lies
        /// strictly between 60 and 98 and completion has not yet navigated. For example, progress
        /// 80 leads to ReinstallRomPathConfirm with failure, while 50 only shows the message.
        /// </summary>
        private void Instance_DeviceDisconnectedEvent(AdbDevice device)
        {
            this.OpenConfirmationWindow(GetResourceValue("Samsung_Usb_Disconnect_Tip"),
               ConfirmWindowButtonType.Ok);

            if (TransmissionProgress > 60 && TransmissionProgress < 98 && !_alreayJump)
            {
                ModuleParameter.IsTransferSuccess = false;
                _flashRomService.Stop();
                RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.ReinstallRomPathConfirm);
            }
        }
        /// <summary>
        /// Set once CompleteEvent has navigated, so a later unplug does not navigate a second time.
        /// It is cleared in InitUI on each visit.
        /// </summary>
        private bool _alreayJump;




        #region init

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // All handlers are attached before the worker thread starts, so no progress or
            // completion event from the flash is missed.
            this._iEvent.GetEvent<FlashEvent>().Subscribe(OnFlashMsg);
            _flashRomService.Init();
            AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            InitUI();
            _flashRomService.ProgressEvent += _flashRomService_ProgressEvent;
            _flashRomService.CompleteEvent += _flashRomService_CompleteEvent;
            FunctionInvoke.InvokeByThread(
                () =>
                {
                    StartTransfer();
                },
                "Flash_Rom_Thread",
                error =>
                {
                    // A package that cannot be unpacked or flashed ends the step as failed.
                    ModuleParameter.IsTransferSuccess = false;
                    RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.FlashRomComplete);
                });
        }


        private void InitUI()
        {
            TransmissionTitle = GetResourceValue("Repair_Flash_Rom_Title");
            TransmissionTip = GetResourceValue("Repair_Flash_Rom_Description");
            TransmissionProgressTip = GetResourceValue("Repair_Flash_Rom_Progress").Format(0);
            TransmissionWarning = GetResourceValue("Pepair_Flash_Rom_Warning");
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
            // The back button is hidden and both back and home are disabled, so the navigation bar
            // offers no way out while flashing runs.
            TransmissionAnimation = new AnimationRepairSystemView(1);

            _alreayJump = false;
        }

        #endregion

        #region transfer method
        /// <summary>
        /// Stops the service before navigating, then sets _alreayJump, which the disconnect handler
        /// checks.
        /// </summary>
        private void _flashRomService_CompleteEvent(bool isSuccess)
        {

            ModuleParameter.IsTransferSuccess = isSuccess;
            _flashRomService.Stop();
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.FlashRomComplete);
            _alreayJump = true;
        }

        private void _flashRomService_ProgressEvent(FlashStep step, double total, double current)
        {
            switch (step)
            {
                case FlashStep.Check:
                    // Only the Check step hides the waiting animation, and only once some progress
                    // is reported. A zero current leaves both the bar and the animation as they
                    // are.
                    if (current > 0)
                    {
                        UpdateProgress(0, 0.2, total, current);
                        IsWaittingAnimation = false;
                        break;
                    }
                    else
                    {
                        break;
                    }
                case FlashStep.Verify:
                    // Each step starts where the previous one ends. With the rate 0.2, Verify at 5
                    // of 10 gives 20 + 10 = 30.
                    UpdateProgress(20, 0.2, total, current);
                    break;
                case FlashStep.SendFiles:
                    UpdateProgress(40, 0.2, total, current);
                    break;
                case FlashStep.Flash:
                    // Flash takes the larger 0.4 share, so its full range runs from 60 to 100.
                    UpdateProgress(60, 0.4, total, current);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps a step fraction into its range, base + current/total*100*rate. For example, Flash with
        /// 50 of 100 gives 60 + 50*0.4 = 80. A zero total is ignored to avoid dividing by zero.
        /// </summary>
        private void UpdateProgress(int stepStart, double rate, double total, double current)
        {
            if (total == 0)
            {
                return;
            }
            TransmissionProgress = stepStart + current * 100.0 / total * rate;
            TransmissionProgressTip = GetResourceValue("Repair_Flash_Rom_Progress").Format(TransmissionProgress.ToString("0.00"));
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
            this._iEvent.GetEvent<FlashEvent>().Unsubscribe(OnFlashMsg);
            _flashRomService.ProgressEvent -= _flashRomService_ProgressEvent;
            _flashRomService.CompleteEvent -= _flashRomService_CompleteEvent;
        }

        private void OnFlashMsg(FlashEventData args)
        {
        }

        public override void OnCommandStop()
        {
        }

        public override void StartTransfer()
        {
            // The waiting animation stays until the Check step reports some progress.
            IsWaittingAnimation = true;
            var romPath = (ModuleParameter as ExtractModuleParameter).phoneParameter.romPath;
            // Blocks on the worker thread; the result is reported through CompleteEvent, and a
            // thrown error through the error callback.
            var flashPath = _flashRomService.ExtractRom(romPath);
            _flashRomService.StartFlash(flashPath, true, false);
        }
        #endregion
    }
}
