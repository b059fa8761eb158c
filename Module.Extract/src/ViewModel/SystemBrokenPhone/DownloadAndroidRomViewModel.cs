/*
 * Downloads the Samsung firmware package for a phone whose system no longer starts, shows the
 * progress, and then moves to the next page. OnNavigatedTo runs StartTransfer on a worker thread.
 * StartTransfer calls DownloadRom, which builds a RomInfo from the stored ROM model, attaches the
 * progress and error handlers, calls the service and detaches the handlers again. The flags
 * _isCancel, _romGetError and _isDownloading are shared between that thread, the service event
 * handlers and the stop and back commands. The completion callback reads them to choose
 * PDAListView after an error, ReinstallRomPathConfirm after success, or no page at all after a
 * cancel.
 */
using System.Diagnostics;
using System.IO;
using Core.Samsung.Enums;
using Core.Samsung.Interface;
using Core.Samsung.Model;
using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.View.Animation;
using Module.Base.ViewModel.Transmisstion;
using Module.Extract.Model;
using Module.Extract.View.SystemBrokenPhone;
using Prism.Regions;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Utilities.ThreadInvoke;
using Core.Tracing.Enum;
using Utilities;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.AppTool;
using Utilities.UnitConversion;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    public class DownloadAndroidRomViewModel : TransmissionBaseViewModel
    {
        /// <summary>
        /// Injected service that performs the download. Its events reach this page only between the
        /// attach and detach in DownloadRom, or until a stop detaches them.
        /// </summary>
        private ISamsungService _samsungService;
        /// <summary>
        /// Set by the error handler, or by a failed or cancelled StartTransfer. Once set, the
        /// completion callback goes to PDAListView with IsTransferSuccess false, even if a file was
        /// still returned and its path stored.
        /// </summary>
        bool _romGetError;
        /// <summary>
        /// Set by the stop and back commands. It overrides every other outcome, both in
        /// StartTransfer and in the completion callback.
        /// </summary>
        bool _isCancel;
        /// <summary>
        /// True only while a StartDownload call is blocking. It decides whether going back needs a
        /// confirmation.
        /// </summary>
        private bool _isDownloading;

        #region  init
        public DownloadAndroidRomViewModel(ISamsungService samsungService)
        {
            _samsungService = samsungService;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            InitUI();

            // The download runs off the UI thread. Any navigation from the completion callback is
            // passed back through InvokeByMainThread.
            FunctionInvoke.InvokeByThread(
              () =>
              {
                  StartTransfer();
              },
              "Repair_Download_Rom",
              errorEvent =>
              {
                  // An exception from StartTransfer only marks the transfer as failed. This
                  // callback does not navigate anywhere.
                  ModuleParameter.IsTransferSuccess = false;
              },
              (result) =>
              {
                  // After a cancel, the stop or back command has already left the page, so nothing
                  // is navigated here.
                  if (_isCancel)
                  {
                      ModuleParameter.IsTransferSuccess = false;
                      return;
                  }

                  ModuleParameter.IsTransferSuccess = result;
                  if (_romGetError)
                  {
                      // With _romGetError set, this always stores false, which overrides the
                      // result stored just above.
                      ModuleParameter.IsTransferSuccess = !_romGetError;
                      FunctionInvoke.InvokeByMainThread(() =>
                      {
                          RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.PDAListView);
                      });
                      return;
                  }

                  FunctionInvoke.InvokeByMainThread(() =>
                  {
                      RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.ReinstallRomPathConfirm);
                  });

              });

        }


        public override void OnGoBackEvent()
        {
            // When no download is running, the page is left without a prompt.
            if (!_isDownloading)
            {
                OnBack("");
                return;
            }
            var result = OpenConfirmationWindow(GetResourceValue("Reinstall_RomList_BackConfirm_When_Downloading"),
                 ConfirmWindowButtonType.YesNo);
            if (result)
            {
                // Stopping the service before leaving keeps the download from continuing after the
                // page is gone; _isCancel keeps the completion callback from navigating.
                _isCancel = true;
                _samsungService?.Stop();
                _isDownloading = false;
                OnBack("");
            }
            return;
        }

        void InitUI()
        {
            TransmissionAnimation = new AnimationDownloadFirmwareView();

            TransmissionTitle = GetResourceValue("Repair_Download_Rom_Title");
            TransmissionTip = GetResourceValue("Repair_Download_Rom_Description");
            // The tip starts at 0 here. Reset formats it again as 0.00 once the transfer starts.
            TransmissionProgressTip = GetResourceValue("Repair_Download_Rom_Progress").Format(0);
            TransmissionWarning = GetResourceValue("Download_Rom_Tip");
            ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
        }

        public override void StartTransfer()
        {
            // Starts as success. Every failure branch below sets it back to false.
            ModuleParameter.IsTransferSuccess = true;
            // Clears the flags left by an earlier run before any download begins, so a stale
            // cancel or error cannot end this run.
            Reset();
            var romPath = Path.Combine(ApplicationTool.GetFirmwarePath(), "Repair", "SamsungROM");

            string fileRomPath = DownloadRom(romPath);

            // A stop during the download is checked before any file check and is tracked as Stop.
            if (_isCancel)
            {
                _romGetError = true;
                ModuleParameter.SubmitAction(EventAction.BreakingToPhonePturn, TrackingLableType.Android_Downloadrom, "Stop", (ModuleParameter as ExtractModuleParameter).SelectedTypeString);
                ModuleParameter.IsTransferSuccess = false;
                return;
            }

            // A null path and a path with no file on disk both count as a failed download and are
            // tracked as Failure.
            if (fileRomPath == null || !File.Exists(fileRomPath))
            {
                _romGetError = true;
                ModuleParameter.SubmitAction(EventAction.BreakingToPhonePturn, TrackingLableType.Android_Downloadrom, "Failure", (ModuleParameter as ExtractModuleParameter).SelectedTypeString);
                ModuleParameter.IsTransferSuccess = false;
                return;
            }

            // Below 99% progress the package is checked for completeness; an incomplete one has
            // its folder deleted and is downloaded once more. The second result is checked for a
            // file only.
            if (TransmissionProgress < 99 && !_samsungService.CheckRomCompleteness(fileRomPath))
            {
                ModuleParameter.SubmitAction(EventAction.BreakingToPhonePturn, TrackingLableType.Android_Downloadrom, "Partial Success", (ModuleParameter as ExtractModuleParameter).SelectedTypeString);
                DirectoryTool.DeleteFolder(new FileInfo(fileRomPath).DirectoryName);

                // The retry is tracked only once, as Partial Success. A failed retry sends no
                // tracking event.
                fileRomPath = DownloadRom(romPath);
                if (_isCancel || fileRomPath == null || !File.Exists(fileRomPath))
                {
                    _romGetError = true;
                    ModuleParameter.IsTransferSuccess = false;
                    return;
                }
            }

            (ModuleParameter as ExtractModuleParameter).phoneParameter.romPath = fileRomPath;

            // The package path is now in phoneParameter.romPath. FlashRomViewmodel.StartTransfer
            // later reads it there to unpack and flash.
            ModuleParameter.SubmitAction(EventAction.BreakingToPhonePturn, TrackingLableType.Android_Download_Success, "Successfully", (ModuleParameter as ExtractModuleParameter).SelectedTypeString);
        }

        /// <summary>
        /// Uses SamRomModel when it is set, otherwise WebSamRomModel, which must then be non-null.
        /// A model with a CSC version fills a full RomInfo and sets CurrentRom, so the RomInfo
        /// overload of StartDownload is used. Without a CSC version only the PDA string is passed.
        /// The handlers are attached on entry and detached on return, so the second call that
        /// StartTransfer may make does not leave a duplicate pair.
        /// </summary>
        private string DownloadRom(string romPath)
        {
            _samsungService.ProgressEvent += _samsungService_ProgressEvent;
            _samsungService.ErrorEvent += _samsungService_ErrorEvent;
            var phoneParameter = (ModuleParameter as ExtractModuleParameter).phoneParameter;
            var romInfo = new RomInfo();
            if (phoneParameter.SamRomModel != null)
            {
                romInfo.PDA = phoneParameter.SamRomModel.PDAVersion;
                if (phoneParameter.SamRomModel.CSCVersion != null)
                {
                    romInfo.CSC = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.CSCVersion;
                    romInfo.ModemCP = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.MODEMVersion;
                    romInfo.Region = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.Region;
                    romInfo.Model = (ModuleParameter as ExtractModuleParameter).phoneParameter.SamRomModel.Model;
                    romInfo.CurrentRom = true;
                }
            }
            else
            {
                romInfo.PDA = phoneParameter.WebSamRomModel.PDAVersion;
                if (phoneParameter.WebSamRomModel.CSCVersion != null)
                {
                    romInfo.CSC = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.CSCVersion;
                    romInfo.ModemCP = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.MODEMVersion;
                    romInfo.Region = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Region;
                    romInfo.Model = (ModuleParameter as ExtractModuleParameter).phoneParameter.WebSamRomModel.Model;
                    romInfo.CurrentRom = true;
                }
            }

            string fileRomPath = null;
            // Wraps only the blocking service call, so OnGoBackEvent asks for confirmation only
            // while it runs.
            _isDownloading = true;
            if (romInfo.CurrentRom)
            {
                fileRomPath = _samsungService.StartDownload(
                  ModuleParameter.TrackingEventCategory,
                  romInfo,
                  romPath
                );
            }
            else
            {
                fileRomPath = _samsungService.StartDownload(
                 ModuleParameter.TrackingEventCategory,
                 romInfo.PDA,
                 romPath
               );
            }
            _isDownloading = false;
            _samsungService.ProgressEvent -= _samsungService_ProgressEvent;
            _samsungService.ErrorEvent -= _samsungService_ErrorEvent;
            return fileRomPath;
        }

        /// <summary>
        /// Called at the start of each StartTransfer. It shows the stop button and the waiting
        /// animation until the first progress event arrives, and formats zero progress as 0.00.
        /// </summary>
        void Reset()
        {
            IsShowStopButton = true;
            _isCancel = false;
            IsWaittingAnimation = true;
            _romGetError = false;
            TransmissionProgress = 0;
            TransmissionProgressTip = GetResourceValue("Repair_Download_Rom_Progress").Format(TransmissionProgress.ToString("0.00"));
        }

        /// <summary>
        /// Every error marks the download as failed for the completion callback. Only
        /// InternetAccessFailed also shows a message; all other errors are just traced.
        /// </summary>
        private void _samsungService_ErrorEvent(RomGetError error)
        {
            Trace.TraceWarning($"Get rom error:{error}");
            _romGetError = true;

            if (error != RomGetError.InternetAccessFailed)
            {
                return;
            }
            base.OpenConfirmationWindow(GetResourceValue("Repair_Flash_Input_PDA"),
                 ConfirmWindowButtonType.Ok);
        }

        /// <summary>
        /// The GetRomInfo step fills 0 to 90 percent and any other step fills 90 to 100. For
        /// example, a later step with 1 of 2 done gives 90 + 5 = 95. The first event also hides the
        /// waiting animation.
        /// </summary>
        private void _samsungService_ProgressEvent(PrepareRomStep step, long done, long total)
        {
            IsWaittingAnimation = false;
            TransmissionProgress = step == PrepareRomStep.GetRomInfo
                                ? 90.0 * done / total
                                : 90 + 10.0 * done / total;
            string sumFileSize = UnitTool.GetFileSizeString(total);
            // The downloaded size is estimated from the overall percent, not from the bytes done. For
            // example, 22.5% of 200 MB is shown as 45 MB.
            string currentFileSize = UnitTool.GetFileSizeString((long)(total * TransmissionProgress / 100));
            TransmissionProgressTip = GetResourceValue("Download_Rom_Progress").Format(currentFileSize, sumFileSize, TransmissionProgress.ToString("0.00"));
        }

        /// <summary>
        /// Does nothing when the user answers No. On Yes, the flag is set before Stop, so
        /// StartTransfer sees the cancel once StartDownload returns. The handlers are detached here
        /// as well, so no further progress reaches the page.
        /// </summary>
        public override void OnCommandStop()
        {
            var result = OpenConfirmationWindow(GetResourceValue("Repair_Download_Cancel"),
                 ConfirmWindowButtonType.YesNo);
            if (!result)
            {
                return;
            }
            _isCancel = true;
            if (_samsungService != null)
            {
                _samsungService.Stop();
                _samsungService.ProgressEvent -= _samsungService_ProgressEvent;
                _samsungService.ErrorEvent -= _samsungService_ErrorEvent;
            }
            OnBack("");
        }
        #endregion

    }
}
