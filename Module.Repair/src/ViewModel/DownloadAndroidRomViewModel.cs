/*
 * Downloads the firmware a repair needs on a worker thread, then sends the repair region to the
 * failure page or to the flash page. The device brand picks the path: Xiaomi, Redmi, Nokia and
 * Motorola use FixM, and every other brand uses the Samsung service. Three flags link the worker,
 * the service event handlers and the stop and back commands. _romGetError picks the final page,
 * _isCancel stops that navigation, and _isDownloading decides whether going back must be
 * confirmed. Progress from either service becomes TransmissionProgress and a formatted tip. A
 * one-shot five-second timer, when started, stops both downloads and goes to the failure page if
 * it elapses.
 */
using Core.Samsung.Interface;
using Module.Base.View.Animation;
using Module.Repair.Model;
using Prism.Regions;
using Project.Enums.Control.ConfirmWindow;
using System;
using System.IO;
using Utilities;
using Utilities.AppTool;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.UnitConversion;
using Core.Samsung.Model;
using Core.Samsung.Enums;
using System.Diagnostics;
using Utilities.ThreadInvoke;
using Core.Tracing.Enum;
using Module.Base.Model.Parameter;
using Service.Android.Fix;
using System.Timers;

namespace Module.Repair.ViewModel
{
    public class DownloadAndroidRomViewModel : Module.Base.ViewModel.Transmisstion.TransmissionBaseViewModel
    {
        /// <summary>
        /// Injected Samsung service; its progress and error handlers are attached only for the
        /// duration of each DownloadRom call and removed when it returns or on stop.
        /// </summary>
        private ISamsungService _samsungService;
        /// <summary>
        /// Set by the worker's exception callback, the download paths or the service error event,
        /// cleared by StartTransfer, and read by the completion callback to choose the failed page
        /// or the flash page.
        /// </summary>
        private bool _romGetError = false;
        /// <summary>
        /// Set by the stop and back commands and by DownloadXiaomi when no firmware URL exists; the
        /// completion callback clears it and returns without tracking or navigating.
        /// </summary>
        private bool _isCancel = false;
        /// <summary>
        /// True only while a blocking StartDownload or DownloadFirware call is running;
        /// OnGoBackEvent reads it to decide whether to ask before leaving.
        /// </summary>
        private bool _isDownloading = false;
        /// <summary>
        /// ModuleParameter cast once per visit; it is null when the parameter is of another type.
        /// </summary>
        private RepairModuleParameter RepairModuleParameter;

        public DownloadAndroidRomViewModel(ISamsungService samsungService)
        {
            this._samsungService = samsungService;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Must run before the worker starts, because StartTransfer reads DeviceBrand from this
            // field.
            RepairModuleParameter = ModuleParameter as RepairModuleParameter;
            InitUI();
            // The first callback runs only when StartTransfer throws and marks the run failed; the
            // second runs when the thread finishes.
            FunctionInvoke.InvokeByThread(() =>
            {
                StartTransfer();
            }, "Repair_Download_Rom", (string errorEvent) =>
            {
                ModuleParameter.IsTransferSuccess = false;
                _romGetError = true;
            }, (bool result) =>
            {
                // After a cancel, navigation is left to whoever cancelled, such as OnBack or the
                // Repair_Home request, and no tracking event is sent.
                if (_isCancel)
                {
                    _isCancel = false;
                    return;
                }

                // The thread's own result is replaced by the error flag. For example, a download
                // that returned an empty path set _romGetError, so result becomes false.
                result = !_romGetError;

                ModuleParameter.SubmitAction(EventAction.Repair, TrackingLableType.Repair_DownloadRom, string.Format("{0}", RepairModuleParameter.DeviceBrand), result ? "Successfully" : "Failure");

                ModuleParameter.IsTransferSuccess = result;
                // 有错误时跳单独的download 失败页面
                if (_romGetError == true)
                {
                    ModuleParameter.IsTransferSuccess = !_romGetError;
                    RequestNavigate(Project.Enums.Control.RegionNames.Repair_MainView, Project.Enums.Control.NavigationName.Repair_Failed);
                }
                else
                {
                    // No error means the rom is in place, and the flash page reads its path from
                    // RepairModuleParameter.romPath.
                    RequestNavigate(Project.Enums.Control.RegionNames.Repair_MainView, Project.Enums.Control.NavigationName.Repair_Flash_Root);
                }
            });
        }

        private void InitUI()
        {
            // The progress tip starts at 0 and the waiting animation is off here; StartTransfer
            // turns the animation on until the first progress event.
            this.TransmissionAnimation = new AnimationDownloadFirmwareView();
            this.TransmissionTitle = base.GetResourceValue("Repair_Download_Rom_Title");
            this.TransmissionTip = this.GetResourceValue("Repair_Download_Rom_Description");
            this.TransmissionProgressTip = this.GetResourceValue("Repair_Download_Rom_Progress").Format(0);
            this.TransmissionWarning = this.GetResourceValue("Download_Rom_Tip");
            this.IsWaittingAnimation = false;

            // Back and Home are disabled for the whole download, but a back request still reaches
            // OnGoBackEvent, which asks first while downloading.
            this.ModuleParameter.NavigationBarVM.IsShowBackButton = false;
            this.ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
        }

        /// <summary>
        /// 三星有时获取到的rom有问题导致无法完成刷机，需要重新下载。
        /// </summary>
        public override void StartTransfer()
        {
            // The stop button stays hidden until a progress handler shows it, so stopping is only
            // offered once data is moving.
            this.IsShowStopButton = false;
            _isCancel = false;
            this.IsWaittingAnimation = true;
            _romGetError = false;
            this.TransmissionProgress = 0;
            this.TransmissionProgressTip = this.GetResourceValue("Repair_Download_Rom_Progress").Format(this.TransmissionProgress.ToString("0.00"));

            switch (this.RepairModuleParameter.DeviceBrand)
            {
                // These brands share the FixM download path; every other brand, including
                // unknown ones, takes the Samsung path.
                case Base.Enums.BrandEnum.Xiaomi:
                case Base.Enums.BrandEnum.Redmi:
                case Base.Enums.BrandEnum.Nokia:
                case Base.Enums.BrandEnum.Motorola:
                    this.DownloadXiaomi();
                    break;
                default:
                    this.DownloadSamsung();
                    break;
            }
        }

        private void DownloadSamsung()
        {
            // Samsung roms go under the firmware path in Repair\SamsungROM.
            string romPath = Path.Combine(ApplicationTool.GetFirmwarePath(), "Repair", "SamsungROM");
            var downloadedrom = this.DownloadRom(romPath);
            // A cancel is also recorded as an error here, but the completion callback checks
            // _isCancel first and returns early.
            if (this._isCancel)
            {
                this._romGetError = true;
                return;
            }
            if (string.IsNullOrEmpty(downloadedrom) || !System.IO.File.Exists(downloadedrom))
            {
                this._romGetError = true;
                return;
            }
            // Completeness is checked only when the last reported progress is below 99. At 99 or
            // above, the file is accepted without the check.
            if (this.TransmissionProgress < 99)
            {
                if (!_samsungService.CheckRomCompleteness(downloadedrom))
                {
                    // When the check fails, the service is stopped and the whole parent folder of
                    // the downloaded file is deleted before the second download.
                    _samsungService.Stop();

                    DirectoryTool.DeleteFolder(Directory.GetParent(downloadedrom).FullName);

                    // Only one retry is made; the second result is checked for a file, not for
                    // completeness, before it is stored as the rom path.
                    downloadedrom = this.DownloadRom(romPath);
                    if (this._isCancel || string.IsNullOrEmpty(downloadedrom) || !System.IO.File.Exists(downloadedrom))
                    {
                        this._romGetError = true;
                        return;
                    }
                }

                (this.ModuleParameter as RepairModuleParameter).romPath = downloadedrom;
            }
            else
            {
                (this.ModuleParameter as RepairModuleParameter).romPath = downloadedrom;
            }
        }

        /// <summary>
        /// 下载rom
        /// </summary>
        /// <param name="romPath"></param>
        /// <returns>下载的完整文件路径</returns>
        private string DownloadRom(string romPath)
        {
            // Reads the rom versions chosen earlier from SamRomModel.
            RepairModuleParameter myModuleParameter = this.ModuleParameter as RepairModuleParameter;

            // Handlers are attached here and removed after StartDownload returns, so the retry
            // call does not attach them a second time.
            _samsungService.ProgressEvent += this._samsungService_ProgressEvent;
            _samsungService.ErrorEvent += this._samsungService_ErrorEvent;
            RomInfo romInfo = new RomInfo();
            romInfo.PDA = myModuleParameter.SamRomModel.PDAVersion;
            string result = null;
            _isDownloading = true;
            // Without a CSC version, only the PDA overload is used. With one, a retry (IsRetry)
            // still uses the PDA overload, and only a first attempt sends the full RomInfo.
            if (myModuleParameter.SamRomModel.CSCVersion != null)
            {
                romInfo.CSC = myModuleParameter.SamRomModel.CSCVersion;
                romInfo.ModemCP = myModuleParameter.SamRomModel.MODEMVersion;
                romInfo.Region = myModuleParameter.SamRomModel.Region;
                romInfo.Model = myModuleParameter.SamRomModel.Model;
                romInfo.CurrentRom = true;

                if (myModuleParameter.IsRetry)
                {
                    result = _samsungService.StartDownload(this.ModuleParameter.TrackingEventCategory, romInfo.PDA, romPath);
                }
                else
                {
                    result = _samsungService.StartDownload(this.ModuleParameter.TrackingEventCategory, romInfo, romPath);
                }
            }
            else
            {
                result = _samsungService.StartDownload(this.ModuleParameter.TrackingEventCategory, romInfo.PDA, romPath);
            }
            // StartDownload blocks until the download ends, so from here on a back request no
            // longer asks for confirmation.
            _isDownloading = false;

            this._samsungService.ProgressEvent -= this._samsungService_ProgressEvent;
            this._samsungService.ErrorEvent -= this._samsungService_ErrorEvent;

            // Does nothing when no monitor timer was ever created.
            StopMonitorDownload();

            return result;
        }

        private void _samsungService_ErrorEvent(RomGetError error)
        {
            // Every error is logged and marks the run failed. CheckCrcError also opens a
            // confirmation window with the Repair_Flash_Input_PDA text.
            Trace.TraceWarning(string.Format("Get rom error:{0}", error));
            _romGetError = true;
            if (error == RomGetError.CheckCrcError)
            {
                this.OpenConfirmationWindow(this.GetResourceValue("Repair_Flash_Input_PDA"));
            }
        }

        private void _samsungService_ProgressEvent(PrepareRomStep step, long downloaded, long total)
        {
            this.IsShowStopButton = true;
            this.IsWaittingAnimation = false;
            // The Decrypt step fills 0 to 100, and any other step fills 90 to 100. For example, 50
            // of 200 gives 25 in Decrypt and 92.5 otherwise.
            this.TransmissionProgress = (step == PrepareRomStep.Decrypt ? downloaded * 100d / total : 90d + (downloaded * 10d / total));
            string totalSize = UnitTool.GetFileSizeString(total, 2);
            // The received size is computed from the progress, not from downloaded. At 92.5 % of
            // 200 bytes, 185 bytes is shown.
            string recived = UnitTool.GetFileSizeString((long)(total * this.TransmissionProgress / 100), 2);
            this.TransmissionProgressTip = this.GetResourceValue("Download_Rom_Progress").Format(recived, totalSize, this.TransmissionProgress.ToString("0.00"));
        }

        private void DownloadXiaomi()
        {
            // FixM firmware goes under the firmware path in Repair\Roms.
            string romPath = Path.Combine(ApplicationTool.GetFirmwarePath(), "Repair", "Roms");
            var fixM = FixM.Instance;
            // The progress handler is attached only around the blocking DownloadFirware call.
            fixM.EventDownloadProgress += this.Fix_EventDownloadProgress;
            // The result is a nullable bool: null means no firmware URL, false means the download
            // failed, true means success. _isDownloading makes going back ask first, as for Samsung.
            _isDownloading = true;
            var downloaded = fixM.DownloadFirware(romPath, OnDownloadComplted);
            _isDownloading = false;
            fixM.EventDownloadProgress -= this.Fix_EventDownloadProgress;

            if (downloaded == null)
            {
                // With no URL, a message is shown, the cancel flag stops the completion callback
                // from navigating, both rom models are cleared and the region returns to
                // Repair_Home.
                this.OpenConfirmationWindow(this.GetResourceValue("Fix_Download_Xiaomi_Error_UrlFailed"));
                this._isCancel = true;
                (this.ModuleParameter as RepairModuleParameter).SamRomModel = null;
                (this.ModuleParameter as RepairModuleParameter).WebSamRomModel = null;
                this.RequestNavigate(Project.Enums.Control.RegionNames.Repair_MainView, Project.Enums.Control.NavigationName.Repair_Home);
                return;
            }

            // true leaves _romGetError as StartTransfer reset it, so the completion callback goes
            // to the flash page.
            if (downloaded == false)
            {
                _romGetError = true;
            }

            StopMonitorDownload();
        }

        /// <summary>
        /// Passed to DownloadFirware as its completion callback; it only stops the monitor timer.
        /// </summary>
        private void OnDownloadComplted()
        {
            StopMonitorDownload();
        }

        private void Fix_EventDownloadProgress(double percent, double totalBytes)
        {
            this.IsShowStopButton = true;
            this.IsWaittingAnimation = false;

            // The percentage is rounded to two decimals and the received size follows from it.
            this.TransmissionProgress = Math.Round(percent, 2);
            string totalSize = UnitTool.GetFileSizeString((long)Math.Ceiling(totalBytes), 2);
            // With percent 37.456 and totalBytes 1000.4, progress becomes 37.46, the total is
            // sized from 1001 bytes and the received size from floor(374.709...) = 374 bytes.
            string recived = UnitTool.GetFileSizeString((long)Math.Floor(totalBytes * percent / 100), 2);

            this.TransmissionProgressTip = this.GetResourceValue("Download_Rom_Progress").Format(recived, totalSize, this.TransmissionProgress.ToString("0.00"));
        }

        public override void OnGoBackEvent()
        {
            // When no download call is blocking, back needs no confirmation.
            if (_isDownloading == false)
            {
                OnBack();
                return;
            }

            // Declining the confirmation leaves the download running and the page in place.
            if (this.OpenConfirmationWindow(this.GetResourceValue("Reinstall_RomList_BackConfirm_When_Downloading"), ConfirmWindowButtonType.OKAndCancel))
            {
                // As for the stop button, _isCancel keeps the completion callback from navigating
                // after OnBack, and both downloads are stopped.
                this._isCancel = true;
                OnExcuteStop();
                _isDownloading = false;
                OnBack();
            }
        }

        public override void OnCommandStop()
        {
            // Declining keeps the download running.
            if (!this.OpenConfirmationWindow(this.GetResourceValue("Repair_Download_Cancel"), ConfirmWindowButtonType.OKAndCancel))
            {
                return;
            }
            // The cancel flag keeps the completion callback from navigating after OnBack. The stop
            // is tracked under the PowerOnInfo label with the brand.
            this._isCancel = true;
            OnExcuteStop();
            ModuleParameter.SubmitAction(EventAction.Repair, TrackingLableType.PowerOnInfo, string.Format("Brand:{0}; Result:Stop", RepairModuleParameter.DeviceBrand));

            OnBack();
        }

        private void OnExcuteStop()
        {
            // The Samsung service is stopped and its handlers detached. FixM is stopped whatever
            // the brand, so one call covers both paths.
            if (this._samsungService != null)
            {
                _samsungService.Stop();
                this._samsungService.ProgressEvent -= this._samsungService_ProgressEvent;
                this._samsungService.ErrorEvent -= this._samsungService_ErrorEvent;
            }

            // 停止小米下载
            FixM.Instance.StopDownload();
        }

        /// <summary>
        /// A changed progress value restarts the five-second countdown. An unchanged value leaves
        /// the running countdown alone, so progress that stays flat for five seconds lets it
        /// elapse.
        /// </summary>
        private void CheckMonitor(double progress)
        {
            if (lastProgress != progress)
            {
                BeginMonitorDownload();
            }

            lastProgress = progress;
        }

        /// <summary>
        /// Last progress passed to CheckMonitor; it starts at 0.
        /// </summary>
        private double lastProgress;
        private Timer monitorTimer;

        private void BeginMonitorDownload()
        {
            // Any previous timer is detached and stopped before a new one replaces it.
            StopMonitorDownload();
            monitorTimer = new Timer();
            monitorTimer.Elapsed += MonitorTimer_Elapsed;
            monitorTimer.Interval = 5000;
            monitorTimer.Enabled = true;
            // With AutoReset off, the timer fires once, 5000 ms after Start.
            monitorTimer.AutoReset = false;
            monitorTimer.Start();
        }

        /// <summary>
        /// Runs on a timer thread. It stops the timer and both downloads, marks the transfer failed
        /// and goes to the failed page.
        /// </summary>
        private void MonitorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            StopMonitorDownload();
            OnExcuteStop();
            ModuleParameter.IsTransferSuccess = false;
            this.RequestNavigate(Project.Enums.Control.RegionNames.Repair_MainView, Project.Enums.Control.NavigationName.Repair_Failed);
        }

        private void StopMonitorDownload()
        {
            if (monitorTimer == null)
            {
                return;
            }
            // The field keeps the stopped timer, so calling this again repeats these steps on the
            // same instance.
            monitorTimer.Elapsed -= MonitorTimer_Elapsed;
            monitorTimer.Enabled = false;
            monitorTimer.Stop();
        }
    }
}
