/*
 * Flashes the downloaded firmware on a worker thread, then goes to the flash-complete page with
 * IsTransferSuccess set. The Samsung path uses IFlashRomService for any brand but Xiaomi, Redmi,
 * Nokia and Motorola, which use FixM.Fix. Progress from the service steps is combined into one
 * 0–100 TransmissionProgress, and that value also decides the outcome. A Samsung completion below
 * 98 counts as failure. A device disconnect shows a notice, and between 60 and 98 it ends the
 * flash as failed. Handlers attached during a visit are removed in OnNavigatedFrom.
 */
using Module.Base.View.Animation;
using Module.Repair.Model;
using Prism.Events;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Data;
using Project.Events;
using Utilities;
using Utilities.AppTool;
using Utilities.Extensions;
using Core.Samsung.Interface;
using Core.Samsung.Model;
using System.Windows;
using Core.Tracing.Enum;
using Service.Android.Fix;
using Module.Base.Model.Parameter;

namespace Module.Repair.ViewModel
{
    public class FlashRomViewmodel : Module.Base.ViewModel.Transmisstion.TransmissionBaseViewModel
    {
        private RepairModuleParameter repairModuleParameter;
        private IEventAggregator _iEvent;
        private IFlashRomService _flashRomService;
        /// <summary>
        /// Set after the complete event has navigated, so a later disconnect does not stop the
        /// flash and navigate a second time.
        /// </summary>
        private bool _alreayJump = false;
        /// <summary>
        /// Limits the disconnect notice to once per visit; InitUI resets it.
        /// </summary>
        private bool _disconnectDialog = false;
        /// <summary>
        /// Chosen from the brand in OnNavigatedTo; disconnects are ignored when it is false.
        /// </summary>
        private bool isSamsungFalsh = false;

        public FlashRomViewmodel(IEventAggregator iEvent, IFlashRomService flashRomService)
        {
            this._iEvent = iEvent;
            this._flashRomService = flashRomService;
        }

        private void Instance_DeviceDisconnectedEvent(Project.AndroidData.Connect.AdbDevice device)
        {
            // 判断是否是三星刷机
            if (!isSamsungFalsh)
            {
                return;
            }

            // The notice appears only below 98 %, and only once.
            if (TransmissionProgress < 98 && !_disconnectDialog)
            {
                _disconnectDialog = true;
                OpenConfirmationWindow(GetResourceValue("Samsung_Usb_Disconnect_Tip")); //This device has been disconnected.                
            }

            // Between 60 and 98 the flash is stopped and failed. At 45, for example, only the
            // notice appears and flashing continues.
            if (this.TransmissionProgress > 60 && this.TransmissionProgress < 98 && !_alreayJump)
            {
                this.ModuleParameter.IsTransferSuccess = false;
                this._flashRomService.Stop();
                this.RequestNavigate(RegionNames.Repair_MainView, Project.Enums.Control.NavigationName.Repair_Flash_Complete);
            }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            this.repairModuleParameter = this.ModuleParameter as RepairModuleParameter;

            switch (repairModuleParameter.DeviceBrand)
            {
                case Base.Enums.BrandEnum.Xiaomi:
                case Base.Enums.BrandEnum.Redmi:
                case Base.Enums.BrandEnum.Nokia:
                case Base.Enums.BrandEnum.Motorola:
                    isSamsungFalsh = false;
                    break;
                default:
                    isSamsungFalsh = true;
                    break;
            }

            this.InitUI();
            // Subscribed on every visit and removed in OnNavigatedFrom, so each flash gets
            // disconnect events once.
            Service.Android.Connection.AndroidConnect.Instance.DeviceDisconnectedEvent += Instance_DeviceDisconnectedEvent;
            // Has no completion callback. On success, navigation comes from the complete event or
            // from FlashXiaomi, and an exception logs, marks failure and navigates here.
            Utilities.ThreadInvoke.FunctionInvoke.InvokeByThread(() =>
            {
                this.StartTransfer();
            }, "Flash_Rom_Thread", (string error) =>
            {
                WriteWarning("flash rom ex: " + error);
                this.ModuleParameter.IsTransferSuccess = false;
                this.RequestNavigate(RegionNames.Repair_MainView, Project.Enums.Control.NavigationName.Repair_Flash_Complete);
            });
        }

        private void InitUI()
        {
            this.TransmissionTitle = this.GetResourceValue("Repair_Flash_Rom_Title");
            this.TransmissionTip = this.GetResourceValue("Repair_Flash_Rom_Description");
            this.TransmissionProgressTip = this.GetResourceValue("Repair_Flash_Rom_Progress").Format(0);
            this.TransmissionWarning = this.GetResourceValue("Pepair_Flash_Rom_Warning");
            
            this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
            this.ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            this.ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;

            this.TransmissionAnimation = new AnimationRepairSystemView(1);

            // Both per-visit flags are reset on each navigation to this page.
            _alreayJump = false;
            _disconnectDialog = false;
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Removes the aggregator subscription made in FlashSamsung.
            this._iEvent.GetEvent<FlashEvent>().Unsubscribe(new System.Action<FlashEventData>(this.OnFlashMsg));
            this._flashRomService.ProgressEvent -= this._flashRomService_ProgressEvent;
            this._flashRomService.CompleteEvent -= this._flashRomService_CompleteEvent;
            // A Fix that threw has not removed its progress handler itself.
            FixM.Instance.EventFixProgress -= this.Instance_EventFixProgress;

            Service.Android.Connection.AndroidConnect.Instance.DeviceDisconnectedEvent -= Instance_DeviceDisconnectedEvent;
        }

        private void OnFlashMsg(FlashEventData args)
        {
        }

        public override void OnCommandStop()
        {
        }

        public override void StartTransfer()
        {
            this.IsWaittingAnimation = true;

            if (isSamsungFalsh)
            {
                FlashSamsung();
            }
            else
            {
                FlashXiaomi();
            }
        }

        private void FlashSamsung()
        {
            // Order: initialise, attach handlers, extract the rom whose path the download page
            // stored, subscribe to FlashEvent, then start the flash.
            this._flashRomService.Init();
            this._flashRomService.ProgressEvent += this._flashRomService_ProgressEvent;
            this._flashRomService.CompleteEvent += this._flashRomService_CompleteEvent;
            string romFile = (this.ModuleParameter as RepairModuleParameter).romPath;
            string romPath = this._flashRomService.ExtractRom(romFile);
            this._iEvent.GetEvent<FlashEvent>().Subscribe(new System.Action<FlashEventData>(this.OnFlashMsg));

            this._flashRomService.StartFlash(romPath, true, false);
        }

        private void _flashRomService_CompleteEvent(bool succeeded)
        {
            // Below 98 % the flash counts as failed even if succeeded is true, so 97.5 with true
            // still records failure.
            if (this.TransmissionProgress < 98)
            {
                this.ModuleParameter.IsTransferSuccess = false;
            }
            else
            {
                this.ModuleParameter.IsTransferSuccess = succeeded;
            }
            this.ModuleParameter.SubmitAction(EventAction.RepairRecovery, TrackingLableType.Repair_FlashRom, this.ModuleParameter.IsTransferSuccess ? "Successfully" : "Failure", string.Format("{0}", this.repairModuleParameter.DeviceBrand));

            // The service is stopped before navigating; _alreayJump is set after the navigation
            // request.
            _flashRomService.Stop();
            this.RequestNavigate(RegionNames.Repair_MainView, Project.Enums.Control.NavigationName.Repair_Flash_Complete);
            _alreayJump = true;
        }

        private void _flashRomService_ProgressEvent(FlashStep step, double total, double current)
        {
            // Each step fills a fixed share of 0–100: GetDeviceInfo 0–20, Initialize 20–40,
            // FlashROM 40–60 and PostProcess 60–100.
            switch (step)
            {
                case FlashStep.GetDeviceInfo:
                    // Device info with no progress yet keeps the waiting animation on; only this
                    // step turns it off.
                    if (current > 0)
                    {
                        UpdateProgress(0, 0.2, total, current);
                        this.IsWaittingAnimation = false;
                    }
                    break;
                case FlashStep.Initialize:
                    UpdateProgress(20, 0.2, total, current);
                    break;
                case FlashStep.FlashROM:
                    UpdateProgress(40, 0.2, total, current);
                    break;
                case FlashStep.PostProcess:
                    UpdateProgress(60, 0.4, total, current);
                    break;
                default:
                    break;
            }
        }

        private void UpdateProgress(int start, double rate, double total, double current)
        {
            // A zero total is skipped, so the division below never sees it and the progress stays
            // as it was.
            if (total == 0)
            {
                return;
            }
            // Progress = start + percent × rate, e.g. start 40, 50 of 100, rate 0.2 gives 50.
            this.TransmissionProgress = start + (current * 100 / total) * rate;
            this.TransmissionProgressTip = this.GetResourceValue("Repair_Flash_Rom_Progress").Format(this.TransmissionProgress.ToString("0.00"));
        }

        private void FlashXiaomi()
        {
            var fixM = FixM.Instance;
            fixM.EventFixProgress += Instance_EventFixProgress;
            // Fix blocks and its result becomes the success flag; navigation happens before the
            // tracking event is sent.
            this.ModuleParameter.IsTransferSuccess = fixM.Fix();
            fixM.EventFixProgress -= Instance_EventFixProgress;
            this.RequestNavigate(RegionNames.Repair_MainView, Project.Enums.Control.NavigationName.Repair_Flash_Complete);
            this.ModuleParameter.SubmitAction(EventAction.RepairRecovery, TrackingLableType.Repair_FlashRom, this.ModuleParameter.IsTransferSuccess ? "Successfully" : "Failure", string.Format("{0}", this.repairModuleParameter.DeviceBrand));
        }

        private void Instance_EventFixProgress(double progress)
        {
            this.IsWaittingAnimation = false;
            this.TransmissionProgress = progress;
            // Formats the raw value without a fixed number of decimals, unlike the Samsung step
            // progress.
            this.TransmissionProgressTip = this.GetResourceValue("Repair_Flash_Rom_Progress").Format(this.TransmissionProgress.ToString());
        }
    }
}
