/*
 * Unpacks a firmware archive into the application cache and flashes it by running flash.exe
 * through cmd.exe, raising ProgressEvent and CompleteEvent along the way. ExtractRom returns the
 * folder that StartFlash later receives. StartFlash then does one of two things: it passes the AP,
 * BL, CP and CSC files straight to the tool, or, in repair mode, it unpacks the AP archive,
 * removes its userdata images, repacks the rest as AP.tar and flashes only that. Each long archive
 * step runs on the thread pool alongside CreateProgress, which reports a timed estimate until the
 * step cancels its token. The stop flag and currentProgress are shared by all of these paths.
 */
using Core.Samsung.Interface;
using Core.Samsung.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Utilities.AppTool;
using Utilities.FileOperation;
using Utilities.ZIP_7z;

namespace Core.Samsung.Service
{
    public class FlashService : IFlashRomService
    {
        public event Action<string, bool> DeviceConnectEvent;
        public event Action<FlashStep, double, double> ProgressEvent;
        public event Action<bool> CompleteEvent;
        private const string uzipFolderName = "ExtractedFirmware";
        /// <summary>
        /// Set by Stop or by a failed extraction, and cleared by Init and at the start of
        /// OnExtractRom. StartFlash and each repair step test it, and CreateProgress ends its timed
        /// phase when it becomes true.
        /// </summary>
        private bool stop;
        /// <summary>
        /// Folder given to the last StartFlash; OnComplete deletes it on every completion, whether
        /// the flash succeeded or failed.
        /// </summary>
        private string romSavePath;
        /// <summary>
        /// Reset to 0 each time CreateProgress starts and raised by its ticks until it reaches 100.
        /// </summary>
        private double currentProgress;

        /// <summary>
        /// Searched recursively under the application base directory on every access; yields an
        /// empty string when no flash.exe is found.
        /// </summary>
        private string FlashEXEPath => Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "flash.exe", SearchOption.AllDirectories).FirstOrDefault() ?? "";

        public String ExtractRom(String zipPath)
        {
            var tokenSource = new CancellationTokenSource();
            var extractTask = ExtractRomAsync(zipPath, tokenSource);
            // The estimate is paced to reach 100 in about 300 seconds if extraction runs that
            // long.
            var progressTask = CreateProgress(5 * 60, tokenSource.Token,OnExtractProgress);
            // Blocks the caller until both the extraction and the estimate finish, so the
            // estimate's final climb to 100 is reported before the folder path is returned.
            Task.WaitAll(extractTask, progressTask);
            return extractTask.Result;
        }

        private async Task<string> ExtractRomAsync(string zipPath, CancellationTokenSource tokenSource)
        {
            return await Task.Run(() =>
            {
                var result = OnExtractRom(zipPath);
                // Cancelling after extraction returns ends the estimate's timed phase and starts
                // its quick climb to 100.
                tokenSource.Cancel();
                return result;
            });
        }
        
        private String OnExtractRom(String zipPath)
        {
            stop = false;
            Trace.TraceInformation("extract rom path: " + zipPath);
            // A missing archive returns an empty string without setting stop or raising
            // CompleteEvent.
            if (string.IsNullOrEmpty(zipPath) || !File.Exists(zipPath))
                return String.Empty;
            String tempDir = String.Empty;
            ProgressEvent?.Invoke(FlashStep.Extract, 0, 0);
            try
            {
                Console.WriteLine($"extract rom: {DateTime.Now}");
                var file = new FileInfo(zipPath);
                ZIP_7z zip = new ZIP_7z();
                // The subfolder is named by time of day (HHmmss), so two extractions within the
                // same second share one folder.
                tempDir = Path.Combine(ApplicationTool.GetApplicationCachePath(), uzipFolderName, $"{DateTime.Now:HHmmss}");
                Directory.CreateDirectory(tempDir);
                zip.DeCompress(zipPath, tempDir);
                Console.WriteLine($"extract rom end: {DateTime.Now}");
            }
            catch
            {
                // With stop set, the next StartFlash ends at once with a false completion; tempDir
                // is still returned and may name a partly filled folder.
                stop = true;
                OnComplete(false);
            }
            return tempDir;
        }

        private void OnExtractProgress(double progress)
        {
            ProgressEvent?.Invoke(FlashStep.Extract, 100, progress);
        }

        private String ExtractAp(List<FileInfo> files,ZIP_7z zip_7z)
        {
            var tokenSource = new CancellationTokenSource();
            var extractTask = ExtractApAsync(files,zip_7z, tokenSource);
            var progressTask = CreateProgress(10 * 60, tokenSource.Token, OnExtractAProgress);
            Task.WaitAll(extractTask, progressTask);
            return extractTask.Result;
        }

        private async Task<string> ExtractApAsync(List<FileInfo> files, ZIP_7z zip_7z, CancellationTokenSource tokenSource)
        {
            return await Task.Run(() =>
            {
                try
                {
                    return OnExtractAp(files,zip_7z);
                }
                finally
                {
                    // Cancelling in finally ends the estimate even when extraction throws;
                    // otherwise WaitAll in ExtractAp would keep waiting on the progress loop.
                    tokenSource.Cancel();
                }
            });
        }

        private String OnExtractAp(List<FileInfo> files,ZIP_7z zip_7z)
        {
            // Falls back to an ALL_, *_HOME.tar or PLATFORM_ archive when no AP_ file exists, in
            // the order GetRomPath tries them.
            var romPath = GetRomPath(files, "AP_");
            if (romPath == null)
            {
                Trace.TraceWarning("ap file is not exists");
                return "";
            }
            Console.WriteLine($"extract ap:{DateTime.Now}");
            Trace.TraceInformation($"extract ap file: {romPath}");
            // The AP folder sits beside the archive and is emptied first, so files left from an
            // earlier run are not repacked.
            string apPath = Path.Combine(Directory.GetParent(romPath).FullName, "AP");
            DirectoryTool.DeleteFolder(apPath);
            Directory.CreateDirectory(apPath);
            zip_7z.DeCompress(romPath,apPath);
            Trace.TraceInformation("delete ap file");
            // Once unpacked, the source archive is removed and the AP folder holds its contents.
            FileTool.DeleteFile(romPath);
            Console.WriteLine($"extract ap end:{DateTime.Now}");
            return apPath;
        }

        private void OnExtractAProgress(double progress)
        {
            ProgressEvent?.Invoke(FlashStep.ExtractAP, 100, progress);
        }

        /// <summary>
        /// Moves, not copies, every top-level file whose name lacks "userdata", plus the files one
        /// directory level down, into a new timestamped cache folder. Files nested deeper stay
        /// behind, and the source folder itself is kept.
        /// </summary>
        private DirectoryInfo CopyImgToTemp(string ap)
        {
            DirectoryInfo di = new DirectoryInfo(Path.Combine(ApplicationTool.GetApplicationCachePath(), $"AP{DateTime.Now:yyyyMMddHHmmss}"));
            di.Create();
            foreach (var file in new DirectoryInfo(ap).GetFiles())
            {
                if (!file.Name.Contains("userdata"))
                {
                    file.MoveTo(Path.Combine(di.FullName, file.Name));
                    Trace.TraceInformation($"Copy Img To Temp {file.Name}");
                }
            }
            foreach (var dir in new DirectoryInfo(ap).GetDirectories())
            {
                foreach (var file in dir.GetFiles())
                {
                    // Create runs once per file but has no effect after the first; subfolders with
                    // no files are not recreated.
                    new DirectoryInfo(Path.Combine(di.FullName, dir.Name)).Create();
                    file.MoveTo(Path.Combine(di.FullName, dir.Name, file.Name));
                    Trace.TraceInformation($"Copy Img To Temp {file.Name}");
                }
            }
            return di;
        }

        private String BaleNewAp(ZIP_7z zip_7z,DirectoryInfo dir)
        {
            var tokenSource = new CancellationTokenSource();
            var extractTask = BaleNewApAsync(zip_7z, dir, tokenSource);
            var progressTask = CreateProgress(10 * 60, tokenSource.Token, OnBuildAP);
            Task.WaitAll(extractTask, progressTask);
            return extractTask.Result;
        }

        private async Task<string> BaleNewApAsync(ZIP_7z zip_7z, DirectoryInfo dir, CancellationTokenSource tokenSource)
        {
            return await Task.Run(() =>
            {
                try
                {
                    return OnBaleNewAp(zip_7z,dir);
                }
                finally
                {
                    tokenSource.Cancel();
                }
            });
        }

        private String OnBaleNewAp(ZIP_7z zip_7z, DirectoryInfo dir)
        {
            Trace.TraceInformation("build ap file: " + dir.FullName);
            // Any running archive process is ended before compression starts.
            zip_7z.KillProcess();
            // The archive is written inside the folder being compressed.
            string newAPpath = Path.Combine(dir.FullName, "AP.tar");
            Console.WriteLine($"build ap:{DateTime.Now}");
            // On failure the partial archive is deleted but its path is still returned; StartFlash
            // detects this through File.Exists.
            if (!zip_7z.Compress(dir.FullName, newAPpath))
            {
                FileTool.DeleteFile(newAPpath);
                Trace.TraceError("compress new ap.tar failed,check disk Remaining space");
            }
            Trace.TraceInformation("build ap file success");
            Console.WriteLine($"build ap end:{DateTime.Now}");
            return newAPpath;
        }

        private void OnBuildAP(double progress)
        {
            ProgressEvent?.Invoke(FlashStep.BaleAP, 100, progress);
        }

        /// <summary>
        /// CP matches only the CP_ prefix and yields null when absent. Any other key tries its own
        /// prefix, then ALL_, then a name containing _HOME.tar, then PLATFORM_. With files
        /// ALL_x.tar and BL_y.tar, both AP_ and CSC_ resolve to ALL_x.tar, while BL_ resolves to
        /// BL_y.tar.
        /// </summary>
        private string GetRomPath(List<FileInfo> files, string key)
        {
            if (key == "CP")
            {
                return files.FirstOrDefault(t => t.Name.StartsWith("CP_"))?.FullName;
            }
            var romFile = files.FirstOrDefault(t => t.Name.StartsWith(key));
            if (romFile == null)
            {
                romFile = files.FirstOrDefault(t => t.Name.StartsWith("ALL_"));
            }
            if (romFile == null)
            {
                romFile = files.FirstOrDefault(t => t.Name.Contains("_HOME.tar"));
            }
            if (romFile == null)
            {
                romFile = files.FirstOrDefault(t => t.Name.StartsWith("PLATFORM_"));
            }
            if (romFile == null)
                return null;
            return romFile.FullName;
        }

        public void StartFlash(string path,bool repair, bool erase = false)
        {
            romSavePath = path;
            if (stop)
            {
                OnComplete(false);
                return;
            }
            Trace.TraceInformation("flash rom path: " + path);
            DirectoryInfo root = new DirectoryInfo(path);
            if (!root.Exists)
            {
                Trace.TraceError("flash rom not exists.");
                OnComplete(false);
                return;
            }
            // Only files directly in the folder are considered; subfolders are ignored.
            List<FileInfo> romFiles = root.GetFiles().ToList();
            if (romFiles == null || romFiles.Count == 0)
            {
                Trace.TraceError("flash files is null.");
                OnComplete(false);
                return;
            }
            if (!repair)
            {
                string apPath = GetRomPath(romFiles, "AP_");
                string blPath = GetRomPath(romFiles, "BL_");
                string cscPath = GetRomPath(romFiles, "CSC_");
                string cpPath = GetRomPath(romFiles, "CP");
                // A null path from GetRomPath becomes an empty quoted argument; success is cmd's
                // exit code as returned by SyncCmdExcute.
                bool flashed = SyncCmdExcute($"\"{FlashEXEPath}\" -a \"{apPath}\" -b \"{blPath}\" -c \"{cpPath}\" -s \"{cscPath}\"");
                // Leftover Flash.Shell processes are ended before completion is reported.
                KillProcess();
                OnComplete(flashed);
            }
            else
            {
                try
                {
                    // Repair needs userdata either as a USERDATA_ file beside the AP archive or as
                    // an image inside the unpacked AP folder; without either, it ends with a false
                    // completion.
                    bool hasUserdata = romFiles.Any(t => t.Name.StartsWith("USERDATA_"));
                    ZIP_7z zip_7z = new ZIP_7z();
                    string apPath = ExtractAp(romFiles,zip_7z);
                    if (stop || string.IsNullOrEmpty(apPath))
                    {
                        OnComplete(false);
                        return;
                    }
                    var imgs = Directory.GetFiles(apPath);
                    if (!hasUserdata)
                        hasUserdata = imgs.FirstOrDefault(p => p.Contains("userdata")) != null;
                    if (!hasUserdata)
                    {
                        OnComplete(false);
                        return;
                    }
                    bool deleteFailed = false;
                    // Each path containing "userdata" is deleted. deleteFailed decides whether the
                    // remaining images move to a fresh cache folder before repacking.
                    foreach (var item in imgs)
                    {
                        if (item.Contains("userdata"))
                        {
                            deleteFailed = !FileTool.DeleteFile(item);
                        }
                    }
                    DirectoryInfo newDir;
                    if (deleteFailed)
                    {
                        Trace.TraceInformation("copy ap file to temp");
                        newDir = CopyImgToTemp(apPath);
                        if (stop)
                        {
                            OnComplete(false);
                            return;
                        }
                    }
                    else
                    {
                        newDir = new DirectoryInfo(apPath);
                    }
                    // The folder, now without userdata, is repacked as AP.tar, which is then
                    // flashed alone with -a.
                    string pacPath = BaleNewAp(zip_7z, newDir);
                    if (stop)
                    {
                        OnComplete(false);
                        return;
                    }
                    if (File.Exists(pacPath))
                    {
                        bool flashed = SyncCmdExcute($"\"{FlashEXEPath}\" -a \"{pacPath}\"");
                        KillProcess();
                        OnComplete(flashed);
                    }
                    else
                    {
                        OnComplete(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in repair mode is logged and reported as a false completion,
                    // which also deletes the rom folder.
                    Trace.TraceError("Flash rom failed:" + ex.Message);
                    OnComplete(false);
                }
            }
        }

        /// <summary>
        /// Runs the command in cmd.exe; true when it exits with code 0.
        /// </summary>
        public bool SyncCmdExcute(String cmd)
        {
            Trace.TraceInformation($"Samsung Cmd: {cmd}");
            var process = new Process
            {
                StartInfo =
                {
                    CreateNoWindow = true,
                    FileName = "cmd.exe",
                    UseShellExecute = false,
                    RedirectStandardError = true
                }
            };
            process.OutputDataReceived += Process_OutputDataReceived;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.Start();
            // When the command succeeds, cmd runs exit 0 and ends before it reads the next line.
            // When it fails, && skips exit 0 and the following exit 1 sets the code.
            process.StandardInput.WriteLine(cmd + " && exit 0");
            process.StandardInput.WriteLine("exit 1");
            process.BeginOutputReadLine();
            // Error output is read asynchronously but has no handler attached, so its lines are
            // not logged.
            process.BeginErrorReadLine();
            process.WaitForExit();
            bool result = process.ExitCode == 0;
            process.Close();
            return result;
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                Console.WriteLine(e.Data);
                Trace.TraceInformation("flash log : " + e.Data);
                // Only lines containing % carry progress, and the first run of digits is taken as
                // the percent: "Flashing 45%" reports 45.
                if (!e.Data.Contains("%"))
                    return;
                Match match = Regex.Match(e.Data, @"\d+");
                ProgressEvent?.Invoke(FlashStep.FlashRom, 100, int.Parse(match.Value));
            }
        }

        public void Stop()
        {
            // Stops the archive processes and sets stop, which ends CreateProgress's timed phase
            // and makes the repair checks and the next StartFlash end with a false completion.
            stop = true;
            new ZIP_7z().KillProcess();
        }

        public void Init()
        {
            // Clears a stop left by Stop or by a failed extraction, and ends any leftover archive
            // process.
            stop = false;
            new ZIP_7z().KillProcess();
        }

        public void KillProcess()
        {
            try
            {
                // Errors while listing processes are ignored, and so are errors killing each
                // process, one at a time.
                var process = Process.GetProcessesByName("Flash.Shell");
                if (process != null && process.Count() > 0)
                {
                    foreach (var item in process)
                    {
                        try
                        {
                            item.Kill();
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }

        private void OnComplete(bool succeeded)
        {
            // Runs for success and failure alike: the folder from StartFlash is removed before
            // CompleteEvent is raised.
            Trace.TraceInformation("delete rom path: " + romSavePath);
            DirectoryTool.DeleteFolder(romSavePath);
            CompleteEvent?.Invoke(succeeded);
        }

        /// <summary>
        /// Reports a rising percent until stop is set or the token is cancelled, then climbs
        /// quickly to 100. speed is the percent per half second that would reach 100 in the given
        /// seconds. ms grows by powers of ten until speed*ms is at least 1000, so Random.Next works
        /// on integers with enough precision. For 300 seconds, speed is about 0.1667, ms is 10000
        /// and msSpeed is about 1666, so each 200–500 ms tick adds 833–1665 divided by 10000, about
        /// 0.08–0.17 percent.
        /// </summary>
        private async Task CreateProgress(int seconds,CancellationToken cancellation, Action<double> progress)
        {
            currentProgress = 0;
            double speed = 100 / (seconds * 2d);
            int ms = 1;
            var msSpeed = speed;
            do
            {
                ms *= 10;
                msSpeed = speed * ms;
            } while (msSpeed < 1000);
            Random random = new Random();
            await Task.Run(async () =>
            {
                while (!stop && !cancellation.IsCancellationRequested)
                {
                    await Task.Delay(random.Next(200, 500));
                    currentProgress += random.Next((int)msSpeed / 2, (int)msSpeed) / (double)ms;
                    if (currentProgress > 100)
                    {
                        currentProgress = 100;
                    }
                    progress?.Invoke(currentProgress);
                }
                progress?.Invoke(currentProgress);
            });
            // After the timed phase, steps of 1.0 to 4.9 percent every 100 ms bring the estimate
            // to 100, even when stop was set.
            while (currentProgress < 100)
            {
                await Task.Delay(100);
                currentProgress = Math.Min(100, currentProgress + random.Next(10, 50) / 10d);
                progress(currentProgress);
            }
        }
    }
}
