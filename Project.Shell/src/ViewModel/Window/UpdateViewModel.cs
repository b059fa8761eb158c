using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using calriVio.HttpLib;
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.Shell.Utilities;
using Resource.Utilities;
using Utilities.AppTool;
using Utilities.ProcessOperation;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Application = System.Windows.Application;

namespace Project.Shell.ViewModel.Window
{
    internal class UpdateViewModel : DialogWindowBase
    {
        private Downloader _downloder;
        private ConfigManager configManager;

        private string _fileName = "droidkit.7z";
        private string _7zUrl = "http://dl.calrivio.com/droidkit.7z";
        private string _tempPath;

        public UpdateViewModel()
        {
            CommandStart = new DelegateCommand(InstallExcute);
            CommandRetry = new DelegateCommand(RestyExcute);
            CommandUpdateFromWebsite = new DelegateCommand(UpdateFromWebsiteExcute);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            
            Download7z();
        }

        private void UpdateFromWebsiteExcute()
        {
            WebTool.OpenWebPage(GetResourceValue("URL_Product"));
        }

        private void RestyExcute()
        {
            Download7z();
        }

        private void InstallExcute()
        {
            try
            {
                SubmitAction("Install Start", "Start");
                var targetFolder = Path.Combine(Path.GetTempPath(), "calriVio", GetResourceValue("Software_Name"));
                CopyFile("Update.exe", "Update.exe", targetFolder);
                StringBuilder arguments = new StringBuilder();
                arguments.Append("\"" + _tempPath + ";");
                arguments.Append($"{AppDomain.CurrentDomain.FriendlyName};");
                arguments.Append($"{AppDomain.CurrentDomain.BaseDirectory};");
                arguments.Append($"{Path.Combine(ApplicationTool.GetAPPDATAPath(), "ErrorLog")}\"");
                string exception = "";
                ProcessTool.RunProgress(Path.Combine(targetFolder, "Update.exe"), arguments.ToString(), true, error =>
                 {
                     exception = error.Message;
                 });
                if (!string.IsNullOrEmpty(exception))
                {
                    SubmitAction("Install Errort", exception);
                }
                else
                {
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"Start update exe fialed: {ex.Message}");
            }
        }

        private void CopyFile(string fileName, string tarName, string targetFolder)
        {
            Directory.CreateDirectory(targetFolder);
            var sourceRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            string target = Path.Combine(targetFolder, tarName);
            if (File.Exists(sourceRoot))
            {
                File.Copy(sourceRoot, target, true);
            }
            else
            {
                Trace.TraceWarning("Update: file noe exists, " + sourceRoot);
            }
        }


        private void Download7z()
        {
            IsShowDownloadFailedPanel = false;
            IsDownloading = true;
            UpdateProgress = 0;
            DownloadText = string.Format(GetResourceValue("MSG_App_Downloading"), "0");
            FunctionInvoke.InvokeByThread(() =>
            {
                configManager = new ConfigManager();
                var downloadUrl = configManager.DownLoadURL();
                Trace.TraceInformation($"downloadUrl : {downloadUrl}");
                _tempPath = Path.Combine(Path.GetTempPath(), "calriVio", "Update");
                if (string.IsNullOrEmpty(downloadUrl))
                {
                    downloadUrl = "https://calrivio-resource.com/product/droidkit.7z";
                }
                try
                {
                    Directory.CreateDirectory(_tempPath);
                }
                catch (Exception)
                {
                    _tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update");
                    Directory.CreateDirectory(_tempPath);
                }

                _tempPath = Path.Combine(_tempPath, _fileName);
                if (configManager.DownloadFile(downloadUrl, _tempPath, DownloadProgress))
                {
                    if (File.Exists(_tempPath))
                    {
                        DownloadSuccess();
                    }
                    else
                    {
                        DownloadFailed();
                    }
                }
                else
                {
                    DownloadFailed();
                }
            }, "Install", e => { DownloadFailed(); });
        }

        private void DownloadProgress(double percent, long sizeInKiB, double speedInKiBPerSecond, string taskId)
        {
            percent = Math.Round(percent, 2);
            UpdateProgress = percent;
            DownloadText = string.Format(ResourceManager.GetResourceValue("MSG_App_Downloading"), percent.ToString("0.00"));
        }

        private void _downloder_DownloadingCallback(object sender, DownloadingInfoEventArgs e)
        {
            var value = Math.Round((double)e.CurrentProgressInPercent, 2);
            UpdateProgress = value;
            DownloadText = string.Format(GetResourceValue("MSG_App_Downloading"), value);
        }

        private void DownloadFailed()
        {
            IsShowDownloadFailedPanel = true;
            IsDownloading = false;
        }

        private void DownloadSuccess()
        {
            IsShowDownloadFailedPanel = false;
            IsDownloading = false;
            DownloadText = GetResourceValue("MSG_App_DownloadComplete");
        }

        private void SubmitAction(string actionName, string actionParams)
        {
            TracingUserAction.Instance.SubmitAction(EventCategory.SoftWare_Update, actionName, actionParams);
        }

        public override void DialogClosed()
        {
            configManager?.StopDownload();
            _downloder?.Stop();
        }

        public override bool CanClose()
        {
            if (IsDownloading)
            {
                if (!OpenConfirmationWindow(GetResourceValue("MSG_App_ExitConfirm"), "")) return false;
            }
            return true;
        }

        private double updateProgress;

        public DelegateCommand CommandStart { get; }

        public DelegateCommand CommandRetry { get; }
        public DelegateCommand CommandUpdateFromWebsite { get; }

        public double UpdateProgress
        {
            get { return updateProgress; }
            set
            {
                updateProgress = value;
                RaisePropertyChanged("UpdateProgress");
            }
        }

        private string downloadText;

        public string DownloadText
        {
            get { return downloadText; }
            set
            {
                downloadText = value;
                RaisePropertyChanged("DownloadText");
            }
        }

        private bool isDownloading;

        public bool IsDownloading
        {
            get { return isDownloading; }
            set
            {
                isDownloading = value;
                RaisePropertyChanged("IsDownloading");
            }
        }

        private bool isShowDownloadFailedPanel;

        public bool IsShowDownloadFailedPanel
        {
            get { return isShowDownloadFailedPanel; }
            set
            {
                isShowDownloadFailedPanel = value;
                RaisePropertyChanged("IsShowDownloadFailedPanel");
            }
        }
    }
}
