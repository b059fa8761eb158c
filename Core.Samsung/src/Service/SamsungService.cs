/*
 * Finds a firmware package for a model, region and PDA, downloads it into its own folder and
 * checks that the zip is complete. Each StartDownload fills _samsungRomModels, either by a
 * catalogue lookup or with the caller's entry, resets the run state and hands over to DownloadRom.
 * DownloadRom reuses a file already in the folder whose name contains fac.zip; otherwise it asks
 * the Samdownloader helper for a link, waiting at most four seconds, and starts a download. A
 * package that fails the completeness check has its folder deleted and is fetched again, with at
 * most three attempts. Stop sets a flag that DownloadRom checks between steps, so a cancelled run
 * returns null.
 */
using Core.Samsung.Enums;
using Core.Samsung.Interface;
using Core.Samsung.Model;
using Core.Tracing;
using Core.Tracing.Enum;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Utilities.FileOperation;

namespace Core.Samsung.Service
{
    public class SamsungService : ISamsungService
    {
        /// <summary>
        /// Name of the package file inside the firmware folder. While it is empty or null,
        /// DownloadRom scans the folder and, if nothing matches, requests a link.
        /// </summary>
        private string _tempRomName;
        private PrepareRomStep _currentPrepareRomStep;
        public event Action<PrepareRomStep, long, long> ProgressEvent;
        public event Action<RomGetError> ErrorEvent;
        /// <summary>
        /// Set by Stop and cleared by each StartDownload. DownloadRom checks it between steps and
        /// returns null once it is set.
        /// </summary>
        bool stop;
        /// <summary>
        /// The active download, kept so Stop can end it; it is null before any download starts and
        /// after Stop.
        /// </summary>
        SamsungRomDownload _samRomDownload;
        EventCategory _ec;
        /// <summary>
        /// Entries from the last lookup, or the single entry passed to StartDownload.
        /// </summary>
        private List<RomInfo> _samsungRomModels;       
        /// <summary>
        /// The firmware site asked for links and the catalogue; a test or run (environment variable
        /// FIRMWARE_SERVER) points it at this machine.
        /// </summary>
        public static string FirmwareHost { get; set; } = Environment.GetEnvironmentVariable("FIRMWARE_SERVER") ?? "https://samfw.com";
        /// <summary>
        /// Replaces the cached list with the lookup result and makes sure one entry is marked
        /// current. For example, three entries with none marked end with the first one flagged,
        /// which CheckVersionAvailable relies on. An empty result is returned unchanged.
        /// </summary>
        public List<RomInfo> GetRomInfo(string region, string version, ref RomInfo webExistRomInfo)
        {
            _samsungRomModels = new List<RomInfo>();
            DowngradeService service = new DowngradeService();
            _samsungRomModels = service.GetRomInfos(region, version, ref webExistRomInfo);
            if (_samsungRomModels.Count > 0)
            {
                if (_samsungRomModels.FirstOrDefault(p => p.CurrentRom == true) == null)
                {
                    _samsungRomModels.First().CurrentRom = true;
                }
            }
            Trace.TraceInformation(string.Format("Get Rom Info Count : {0}", _samsungRomModels.Count));
            return _samsungRomModels;
        }

        private long _currentSize;
        private long _totalSize;
        private bool _isRetry = false;
        /// <summary>
        /// Holds the helper process from the latest link request; each call to SyncCmdExcuteSamfw
        /// replaces it.
        /// </summary>
        private Process _samdownloaderProcess = null;

        /// <summary>
        /// Check that the downloaded firmware compression pack is complete
        /// </summary>
        /// <param name="currentPath">download folder</param>
        /// <param name="encPath">./file.zip compression pack path</param>
        /// <returns>the pack path, or null if it is incomplete</returns>
        private string DecryptRom(string currentPath, string encPath)
        {
            // Marks the check phase before the completeness test. DownloadRom sets the step back
            // to download when the test fails and it retries.
            _currentPrepareRomStep = PrepareRomStep.decrypt;
            if (CheckRomCompleteness(encPath))
            {
                return encPath;
            }
            return null;
        }

        /// <summary>
        /// Looks up the catalogue by PDA alone, with a null region, and then downloads from the
        /// list that GetRomInfo stored in _samsungRomModels.
        /// </summary>
        public string StartDownload(EventCategory ec, string version, string romPath)
        {
            stop = false;
            _ec = ec;
            // Clearing _tempRomName makes DownloadRom scan the folder again instead of reusing the
            // previous run's file name.
            Reset();
            RomInfo webRom = new RomInfo();
            var items = GetRomInfo(null, version, ref webRom);
            return DownloadRom(ec, romPath);
        }

        /// <summary>
        /// Downloads exactly this entry without a catalogue lookup; the caller's object is marked
        /// current.
        /// </summary>
        public string StartDownload(EventCategory ec, RomInfo samsungRomModel, string romPath)
        {
            stop = false;
            _ec = ec;
            samsungRomModel.CurrentRom = true;
            Reset();
            _samsungRomModels = new List<RomInfo>();
            _samsungRomModels.Add(samsungRomModel);
            return DownloadRom(ec, romPath);
        }

        private void Reset()
        {
            _tempRomName = "";
            _currentPrepareRomStep = PrepareRomStep.download;
        }

        /// <summary>
        /// On success, replaces the caller's version with the entry marked current, which
        /// GetRomInfo guarantees for a non-empty list. On an empty result it raises matchError and
        /// leaves version unchanged.
        /// </summary>
        public bool CheckVersionAvailable(string region, ref RomInfo version, ref RomInfo webExistRomInfo)
        {
            Trace.TraceInformation("request rom info, region: " + region + ", pda: " + version.PDA);
            var items = GetRomInfo(region, version.PDA,ref webExistRomInfo);
            if (items.Any() == false)
            {
                Trace.TraceInformation("Incorrect base version:"+ version.PDA);
                ErrorEvent?.Invoke(RomGetError.matchError);
                return false;
            }
            Trace.TraceInformation("Base version:" + version.PDA);
            version =  _samsungRomModels.First(p => p.CurrentRom == true);
            return true;
        }

        /// <summary>
        /// Sets the flag first so that a DownloadRom step in progress returns null. It then ends
        /// the download object, every process named Samdownloader and the ZIP_7z helper's
        /// processes.
        /// </summary>
        public void Stop()
        {
            stop = true;
            if (_samRomDownload != null)
            {
                _samRomDownload.StopDownload();
                _samRomDownload = null;
            }
            KillProcess();
            new Utilities.ZIP_7z.ZIP_7z().KillProcess();
        }

        /// <summary>
        /// Kills every process named Samdownloader, not only the one this instance started.
        /// Failures for single processes, and any error while listing them, are ignored.
        /// </summary>
        public void KillProcess()
        {
            try
            {
                Process[] allProcess = Process.GetProcessesByName("Samdownloader");
                if (allProcess != null && allProcess.Count() > 0)
                {
                    foreach (Process p in allProcess)
                    {
                        try
                        {
                            p.Kill();
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Path.Combine with one argument returns romDir unchanged. The result is the first listed
        /// file directly in that folder whose name ends in .zip, or null if the folder is missing
        /// or holds none. Subfolders, such as the hashed ones DownloadRom creates, are not
        /// searched.
        /// </summary>
        public string GetRomPath(string romDir, RomInfo samsungRomModel)
        {
            string romFolder = Path.Combine(romDir);
            if (Directory.Exists(romFolder))
            {
                var files = new DirectoryInfo(romFolder).GetFiles()?.ToList();
                return files?.FirstOrDefault(p => p.FullName.EndsWith(".zip"))?.FullName;
            }
            return null;
        }

        /// <summary>
        /// DownloadRom treats false as a broken package and retries.
        /// </summary>
        public bool CheckRomCompleteness(string romPath)
        {
            return new Utilities.ZIP_7z.ZIP_7z().Completeness(romPath);
        }

        /// <summary>
        /// Each recursive call lowers retryCount, so with the default of 3 a package that keeps
        /// failing the check is fetched at most three times. It returns null on stop, an empty
        /// list, a missing or non-http link, or a file absent after the download.
        /// </summary>
        private string DownloadRom(EventCategory ec, string ROMPath, int retryCount = 3)
        {
            if(retryCount<=0)
            {
                return null;
            }
            if (_samsungRomModels.Any() == false)
            {
                return null;
            }
            // The first entry is downloaded, even when another entry is marked current.
            var samsungRomModel = _samsungRomModels.First();
            Trace.TraceInformation("download rom, info: model<" + samsungRomModel.Model + ">, region<" + samsungRomModel.Region + ">, pda<" + samsungRomModel.PDA + ">");
            // The folder name is a stable hash of Model+Region+PDA, so a later run finds it again.
            string romFolder = Path.Combine(ROMPath, BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(samsungRomModel.Model + samsungRomModel.Region + samsungRomModel.PDA))).ToString());
            Trace.TraceInformation("rom save folder path: " + romFolder);
            if (string.IsNullOrEmpty(_tempRomName))
            {
                if (!Directory.Exists(romFolder))
                    Directory.CreateDirectory(romFolder);
                else
                {
                    // Reuses the first file whose name contains fac.zip, which matches the name
                    // given below. An earlier download is therefore checked rather than fetched
                    // again; an incomplete one fails the check and is re-downloaded.
                    if (new DirectoryInfo(romFolder).GetFiles().Length > 0)
                    {
                        foreach (var file in new DirectoryInfo(romFolder).GetFiles())
                        {
                            if (file.Name.Contains("fac.zip"))
                            {
                                _tempRomName = file.Name;
                                break;
                            }
                        }
                    }
                }
                if (string.IsNullOrEmpty(_tempRomName))
                {
                    // Returns the link, an empty string, or Timeout.
                    string url = CheckIsTimeOut(samsungRomModel.Model, samsungRomModel.Region, samsungRomModel.PDA);
                    TracingUserAction.Instance.SubmitAction(ec, EventAction.Firmware_download, "Status:" + samsungRomModel.PDA + "/" + url);
                    // Both Timeout and an empty result stop here because neither contains http.
                    if (string.IsNullOrEmpty(url) || url.Contains("http") == false)
                    {
                        Trace.TraceWarning("download samsung firmware url is: " + url);
                        return null;
                    }
                    if (stop)
                    {
                        return null;
                    }
                    // For example, Model M1, region R1 and PDA P1 give a name ending in
                    // M1_R1_P1_fac.zip, which a later folder scan finds.
                    _tempRomName = "SAMFW.COM_" + samsungRomModel.Model + "_" + samsungRomModel.Region + "_" + samsungRomModel.PDA + "_fac.zip";

                    string romFilePath = Path.Combine(romFolder, _tempRomName);
                    Trace.TraceInformation("start downloading Rom:" + romFilePath);
                    _samRomDownload = new SamsungRomDownload();
                    // Progress is raised again through ProgressEvent as the download step. Errors
                    // are only recorded for tracking and are not raised through ErrorEvent.
                    _samRomDownload.progressEvent += _samRomDownload_progressEvent;
                    _samRomDownload.downloadErrorEvent += _samRomDownload_downloadErrorEvent;
                    _samRomDownload.DownloadFile(url, romFilePath);
                }
            }
            if (stop)
            {
                return null;
            }
            var path = Path.Combine(romFolder, _tempRomName);
            // If no file exists here, null is returned without a retry.
            if (File.Exists(path))
            {
                Trace.TraceInformation("DownloadRom success:" + path);
                string result = DecryptRom(romFolder, path);
                if (stop)
                {
                    return null;
                }
                // The folder is deleted and the name cleared, so the next attempt recreates the
                // folder and requests a fresh link.
                if (result == null)
                {
                    DirectoryTool.DeleteFolder(romFolder);
                    _tempRomName = null;
                    _currentPrepareRomStep = PrepareRomStep.download;
                    
                    return DownloadRom(ec, ROMPath, retryCount - 1);
                }
                return result;
            }
            return null;
        }

        private void _samRomDownload_downloadErrorEvent(string error)
        {
            TracingUserAction.Instance.SubmitAction(_ec, EventAction.Download_Result,"Error:"+ error);
        }

        private void _samRomDownload_progressEvent(long downloaded, long total)
        {
            ProgressEvent?.Invoke(PrepareRomStep.download, downloaded, total);
        }

        /// <summary>
        /// Check download url is timeout
        /// </summary>
        /// <returns></returns>
        public string CheckIsTimeOut(string model,string region,string pda )
        {
            return GetSamRomUrlByPython(model, region, pda);
        }

        /// <summary>
        /// get the rom download url from samfw by python(cmd)
        /// </summary>
        /// <param name="model"></param>
        /// <param name="region"></param>
        /// <param name="pda"></param>
        /// <returns></returns>
        public string GetSamRomUrlByPython(string model, string region, string pda)
        {
            // Runs the helper on a worker task and waits at most four seconds. In time, the result
            // is the text after "download_link :" on the first line containing download_link, or
            // an empty string. On timeout the result is Timeout, and every Samdownloader process
            // is killed, which ends the worker's blocked read.
            CancellationTokenSource cs = new CancellationTokenSource();
            string samfwurl = "";
            //get the download link, if it takes more than 4s return "Timeout"
            if (Task.Run(() => 
            {
                //get download url(not time out)
                string firmwarePageUrl = string.Format(FirmwareHost + "/firmware/{0}/{1}/{2}", Uri.EscapeDataString(model ?? ""), Uri.EscapeDataString(region ?? ""), Uri.EscapeDataString(pda ?? ""));
                string result = SyncCmdExcuteSamfw("samfw " + firmwarePageUrl);
                string[] keywords = result.Split('\n');
                if (keywords.Count() > 0)
                {
                    foreach (string str in keywords)
                    {
                        if (str.Contains("download_link"))
                        {
                            // Trim also removes the \r left over from splitting Windows line
                            // endings on \n; for example, "download_link : L\r" becomes "L".
                            samfwurl = str.Replace("download_link :", "").Trim();
                            System.Diagnostics.Trace.TraceInformation("download Rom url:" + samfwurl);
                            break;
                        }
                        else
                        {
                            samfwurl = "";
                        }
                    }
                } 
            }, cs.Token).Wait(TimeSpan.FromSeconds(4.0)))
            { 
                Trace.TraceInformation("get downloadurl not timeout");
            }
            else
            {
                samfwurl = "Timeout";
                Trace.TraceInformation("get downloadurl is timeout,get url failed");
                //cancel the task and end the helper it waits on
                cs.Cancel();
                KillProcess();
            }
            cs.Dispose();
            return samfwurl;
        }

        /// <summary>
        /// start exe to get downloadurl 
        /// </summary>
        /// <param name="paramsStr"></param>
        public string SyncCmdExcuteSamfw(string paramsStr)
        {
            string strOutput = "";
            try
            {
                _samdownloaderProcess = new Process();
                _samdownloaderProcess.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samdownloader.exe");
                _samdownloaderProcess.StartInfo.Arguments = paramsStr;
                _samdownloaderProcess.StartInfo.UseShellExecute = false;
                _samdownloaderProcess.StartInfo.RedirectStandardInput = true;
                _samdownloaderProcess.StartInfo.RedirectStandardError = true; 
                _samdownloaderProcess.StartInfo.RedirectStandardOutput = true;
                _samdownloaderProcess.StartInfo.CreateNoWindow = true;
                _samdownloaderProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                _samdownloaderProcess.Start(); 
                // error, read alongside the output so neither pipe fills
                Task<string> strErrOutput = _samdownloaderProcess.StandardError.ReadToEndAsync();
                // strOutput
                strOutput = _samdownloaderProcess.StandardOutput.ReadToEnd(); 
                strErrOutput.Wait();
                // WaitForExit
                _samdownloaderProcess.WaitForExit();
                // Close
                _samdownloaderProcess.Close(); 
            }
            catch (Exception e)
            {
                strOutput = e.Message;
                System.Diagnostics.Trace.TraceError("Access SamfwUrl exceptions:" + e.Message);
            } 
            return strOutput;
        }
    }
}
