/*
 * Finds one device in sideload mode through adb, reads its identity with the bundled fix_m tool,
 * asks the update server for its latest ROM, downloads that ROM from a queue of mirrors and
 * sideloads it. The calls depend on each other's state: CheckFlashModeDevice fills serialNumber
 * and deviceInfo, DownloadFirware (or UpdateLocalFirmwarePath after a server response) sets
 * firmwareResponse and firmwarePath, and Fix uses all of them. The server request is AES-encrypted
 * JSON of DeviceInfo. When no ROM comes back, the release number is raised first and the zone
 * lowered after that. Download and flash progress reach callers through events, and the flash
 * progress is parsed from the tool's text output.
 */
using calriVio.HttpLib;
using Service.Android.Fix.Model.FixM;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Utilities.FileOperation;
using Utilities.ProcessOperation;

namespace Service.Android.Fix
{
    /// <summary>
    /// The state below belongs to one object, so NewInstance replaces the shared object and drops
    /// any device, response, firmware path and queued mirrors found so far.
    /// </summary>
    public class FixM
    {
        /// <summary>
        /// Taken from the first column of the adb devices line in sideload state, and passed quoted
        /// in every -s argument.
        /// </summary>
        private string serialNumber = null;
        /// <summary>
        /// First fix_m.exe found anywhere under the application base directory; adb.exe is expected
        /// in the same folder.
        /// </summary>
        private string path_FixM = null;
        private string path_ADB = null;
        /// <summary>
        /// Cached after GetInfo parses successfully, so later GetInfo calls return true without
        /// asking the device again.
        /// </summary>
        private DeviceInfo deviceInfo = null;
        /// <summary>
        /// Mirror base URLs still to try. The queue is refilled from MirrorUrls only when it is
        /// empty, and one entry is dequeued per URL built.
        /// </summary>
        private Queue<string> urls = null;
        private string firmwarePath = null;
        private static FixM _instance = null;
        private static object _lockInit = new object();
        //<progress,size .byte>
        public event Action<double,double> EventDownloadProgress;
        //<progress>
        public event Action<double> EventFixProgress;
        /// <summary>
        /// Last download percentage of the current attempt. It is reset to 0 per attempt so that
        /// DownloadFirware can tell an attempt that never progressed from a partial one.
        /// </summary>
        private double progress = 0d;

        private Downloader downloader = null;
        /// <summary>
        /// Set by StopDownload, so a download stopped before any progress switches to no other mirror.
        /// </summary>
        private bool stopped = false;
        /// <summary>
        /// Last percentage parsed from sideload output; Fix counts anything above 10 as success.
        /// </summary>
        private double fix_progress = 0d;
        public string CurrentDownloadUrl
        {
            get; private set;
        }

        public string CurrentFirmwarePath { get => firmwarePath; }

        /// <summary>
        /// If fix_m.exe is missing, isLostEnvironment stays true and CheckFlashModeDevice always
        /// returns false.
        /// </summary>
        private FixM()
        {
            urls = new Queue<string>();
            path_FixM = Directory
                .GetFiles(AppDomain.CurrentDomain.BaseDirectory, "fix_m.exe", SearchOption.AllDirectories)
                .FirstOrDefault();
            if (path_FixM == null)
            {
                Trace.TraceWarning($"can not find \"fix_m.exe\"");
                return;
            }
            path_ADB = Path.Combine(Directory.GetParent(path_FixM).FullName, "adb.exe");
            this.isLostEnvironment = false;
        }

        /// <summary>
        /// Double-checked locking: the unlocked null test skips the lock once the object exists,
        /// and the second test inside the lock stops two threads from both constructing it.
        /// </summary>
        public static FixM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new FixM();
                        }
                    }

                }
                return _instance;
            }
        }

        /// <summary>
        /// Builds a fresh object on every read and makes it the one Instance returns from then on.
        /// </summary>
        public static FixM NewInstance
        {
            get
            {
                lock (_lockInit)
                {
                    _instance = new FixM();
                }
                return _instance;
            }
        }

        private bool isLostEnvironment = true;

        private FirmwareResponse firmwareResponse = new FirmwareResponse();

        /// <summary>
        /// Returns true only when at most one adb devices line says sideload and GetInfo parses
        /// that device. With two or more, onlyOneDevice is false; with none, onlyOneDevice is true
        /// but the result is false.
        /// </summary>
        public bool CheckFlashModeDevice(out bool onlyOneDevice)
        {
            onlyOneDevice = false;
            if (isLostEnvironment)
            {
                return false;
            }
            ProcessTool.KillProcess("adb");

            string arguments = "devices";
            List<string> devices = ExecuteCmd(path_ADB, arguments).Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
            onlyOneDevice = devices.FindAll(p => p.Contains("sideload")).Count <= 1;
            if (!onlyOneDevice)
            {
                return false;
            }
            foreach (var item in devices)
            {
                if (item.Contains("sideload"))
                {
                    // A device line is the serial, a tab, then the state, so the text before the
                    // first tab is the serial.
                    serialNumber = item.Split(new string[] { "\t" }, StringSplitOptions.None)[0];
                    return GetInfo();
                }
            }
            return false;
        }

        /// <summary>
        /// Maps each key:value line of getinfo output onto DeviceInfo; for example "d:abc" sets
        /// Device to abc. Unknown keys are ignored, but any non-empty line without a colon discards
        /// the whole result. Empty output still returns true with an empty DeviceInfo.
        /// </summary>
        private bool GetInfo()
        {
            if (deviceInfo != null)
            {
                return true;
            }
            ProcessTool.KillProcess("adb");

            string arguments = $"-s {QuoteArgument(serialNumber)} getinfo";
            string result = ExecuteCmd(path_FixM, arguments);
            Trace.TraceInformation("device info: " + result.Replace("\r\n", "\t"));
            var lines = result.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            deviceInfo = new DeviceInfo();
            foreach (var item in lines)
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                // Only the text between the first and second colon is used, so a value containing
                // ':' is cut short.
                string[] temp = item.Split(':');
                if (temp.Length < 2)
                {
                    deviceInfo = null;
                    return false;
                }
                switch (temp[0])
                {
                    case "b":
                        deviceInfo.Brand = temp[1];
                        break;
                    case "c":
                        deviceInfo.Release = temp[1];
                        break;
                    case "d":
                        deviceInfo.Device = temp[1];
                        break;
                    case "l":
                        deviceInfo.Locale = temp[1];
                        break;
                    case "r":
                        deviceInfo.Region = temp[1];
                        break;
                    case "sn":
                        deviceInfo.sn = temp[1];
                        break;
                    case "v":
                        deviceInfo.Variant = temp[1];
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// return false: need switch other
        /// </summary>
        public bool? DownloadFirware(string directoryPath,Action downloadCompletedCallBack)
        {
            // Returns null when no URL could be obtained, true when the file downloaded and its
            // MD5 matched, and false otherwise. An exception inside the download counts as false.
            stopped = false;
            do
            {
                progress = 0;
                // Each pass queries the server again, starting from zone 2 with whatever Release
                // deviceInfo holds by then, and takes the next mirror.
                CurrentDownloadUrl = GetFirmwareDownloadUrl(out bool isCanRetry);
                if (String.IsNullOrEmpty(CurrentDownloadUrl))
                {
                    Trace.TraceWarning("firmware url is empty");
                    return null;
                }
                string fileName = firmwareResponse.LatestRom.filename;
                SHA1CryptoServiceProvider sHA1 = new SHA1CryptoServiceProvider();
                // The local name is the 40-character lowercase hex SHA-1 of the server's ROM file
                // name, so the same ROM always maps to the same path in directoryPath.
                fileName = BitConverter.ToString(sHA1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(fileName))).Replace("-", "").ToLower();
                Directory.CreateDirectory(directoryPath);
                firmwarePath = Path.Combine(directoryPath, fileName);
                downloader = new Downloader();
                downloader.DownloadingCallback += Downloader_DownloadingCallback;
                bool result = false;
                try
                {
                    result = downloader.Download(CurrentDownloadUrl, firmwarePath, false);
                    // Runs whenever Download returns, whether it succeeded or not, but is skipped
                    // if Download throws.
                    downloadCompletedCallBack?.Invoke();
                    if (result)
                    {
                        // The downloaded file counts only if its MD5 matches LatestRom, which the
                        // URL was built from.
                        result = FileTool.GetFileMD5(firmwarePath).Equals(firmwareResponse.LatestRom.md5, StringComparison.OrdinalIgnoreCase);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning($"download firmware from \"{CurrentDownloadUrl}\" ex: " + ex.Message);
                }
                // Only failures with zero reported progress switch mirrors, unless stopped. A partial
                // download returns false instead of retrying.
                if (result == false && progress == 0 && isCanRetry && !stopped)
                {
                    // Starts another attempt with the next mirror dequeued by
                    // GetFirmwareDownloadUrl.
                    continue;
                }
                downloader = null;
                return result;
            } while (true);
        }

        /// <summary>
        /// The total size is passed on in bytes; for example, 2048 KiB becomes 2097152.
        /// </summary>
        private void Downloader_DownloadingCallback(object sender, DownloadingInfoEventArgs e)
        {
            progress = e.CurrentProgressInPercent;
            EventDownloadProgress?.Invoke(progress, e.TotalDownloadSizeInKiB * 1024);
        }

        /// <summary>
        /// set isCanRetry after get current firmware download url
        /// </summary>
        private string GetFirmwareDownloadUrl(out bool isCanRetry, int zone = 2)
        {
            // First call uses zone 2 and the recursion below tries zone 1. Below 1 it returns an
            // empty string, which DownloadFirware reads as no URL.
            isCanRetry = false;
            if (zone < 1)
            {
                return "";
            }
            // Kept so the raised release numbers tried below can be undone before the next zone.
            string release = deviceInfo.Release;
            try
            {
                do
                {
                    string key = "YOUR_OTA_AES_KEY";
                    string iv = "0102030405060708";
                    // The zone goes out inside the serialized options object of the request.
                    deviceInfo.options.zone = zone.ToString();
                    string jsonString = JsonConvert.SerializeObject(deviceInfo);
                    // The JSON is AES-128-CBC encrypted with PKCS7 padding and Base64-encoded,
                    // then URL-encoded into the q form field.
                    string strData = Encrypt(jsonString, Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv), 128, 128, CipherMode.CBC, PaddingMode.PKCS7);
                    string strPacket = $"q={HttpUtility.UrlEncode(strData)}&t=&s=1";

                    NetClient netClient = new NetClient();
                    string responseBody = netClient.POST(strPacket, "update.miui.com", "/updates/miotaV3.php", true, true);
                    // The reply body is Base64 ciphertext and is decrypted with the same key and
                    // IV as the request.
                    responseBody = Decrypt(responseBody, Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv), 128, 128, CipherMode.CBC, PaddingMode.PKCS7);
                    Trace.TraceInformation($"get firmware[{deviceInfo.Release}] info result: {responseBody}");
                    firmwareResponse = JsonConvert.DeserializeObject<FirmwareResponse>(responseBody);
                    if (firmwareResponse?.LatestRom == null)
                    {
                        // With no LatestRom, the release is raised by one and sent again, up to
                        // 20; release 11, for example, tries 12, 13 and so on to 20. A non-numeric
                        // release stops at once.
                        if (!Int32.TryParse(deviceInfo.Release, out int c) || (c >= (20)))
                        {
                            break;
                        }
                        deviceInfo.Release = $"{++c}";
                    }
                }
                while (firmwareResponse?.LatestRom == null);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("request download url ex:" + ex.Message);
                // Any failure in encryption, the request, decryption or parsing ends the whole
                // search with an empty URL, without trying the other zone.
                isCanRetry = false;
                return "";
            }


            if (firmwareResponse?.LatestRom == null)
            {

                Trace.TraceWarning($"firmware response is null");
                // The next zone is searched from the phone's own release again.
                deviceInfo.Release = release;
                return GetFirmwareDownloadUrl(out isCanRetry, zone: --zone);

            }
            else
            {
                CheckDownloadUrl();
                // True while at least one more mirror remains after this dequeue. With six
                // mirrors, the sixth URL built reports false.
                isCanRetry = urls.Count > 1;
                // The URL is mirror base plus version, a slash and the file name; each base ends
                // in '/'.
                string url = urls.Dequeue() + firmwareResponse.LatestRom.version + "/" + firmwareResponse.LatestRom.filename;
                Trace.TraceInformation("firmware url: " + url);
                return url;
            }

        }

        /// <summary>
        /// Returns the ciphertext as Base64 text.
        /// </summary>
        private string Encrypt(string text, byte[] key, byte[] iv, int keysize = 128, int blocksize = 128, CipherMode cipher = CipherMode.CBC, PaddingMode padding = PaddingMode.PKCS7)
        {
            var aes = new AesCryptoServiceProvider();
            aes.BlockSize = blocksize;
            aes.KeySize = keysize;
            aes.Mode = cipher;
            aes.Padding = padding;
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(text);
            using (ICryptoTransform cTransform = aes.CreateEncryptor(key, iv))
            {
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                cTransform.Dispose();
                return Convert.ToBase64String(resultArray);
            }
        }

        /// <summary>
        /// A non-Base64 input throws FormatException and a wrong key or padding throws
        /// CryptographicException; GetFirmwareDownloadUrl catches both.
        /// </summary>
        private string Decrypt(string text, byte[] key, byte[] iv, int keysize = 128, int blocksize = 128, CipherMode cipher = CipherMode.CBC, PaddingMode padding = PaddingMode.PKCS7)
        {
            var aes = new AesCryptoServiceProvider();
            aes.BlockSize = blocksize;
            aes.KeySize = keysize;
            aes.Mode = cipher;
            aes.Padding = padding;
            byte[] toEncryptArray = System.Convert.FromBase64String(text);
            using (ICryptoTransform cTransform = aes.CreateDecryptor(key, iv))
            {
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                cTransform.Dispose();
                return Encoding.UTF8.GetString(resultArray);
            }
        }

        /// <summary>
        /// Leaves a partly used queue alone, so successive attempts move through the mirrors in
        /// order instead of restarting at the first.
        /// </summary>
        private void CheckDownloadUrl()
        {
            if (urls.Count != 0)
            {
                return;
            }
            foreach (string url in MirrorUrls)
            {
                urls.Enqueue(url);
            }
        }

        /// <summary>
        /// The download mirrors in the order they are tried; a test or run (environment variable
        /// FIRMWARE_MIRRORS, separated by ';') points them at this machine.
        /// </summary>
        public static string[] MirrorUrls { get; set; } = Environment.GetEnvironmentVariable("FIRMWARE_MIRRORS")?.Split(';') ?? new[]
        {
            "https://cdn-ota.azureedge.net/",
            "https://bkt-sgp-miui-ota-update-alisgp.oss-ap-southeast-1.aliyuncs.com/",
            "https://bn.d.miui.com/",
            "https://bigota.d.miui.com/",
            "https://cdnorg.d.miui.com/",
            "https://hugeota.d.miui.com/"
        };

        /// <summary>
        /// Setting stopped first keeps DownloadFirware from moving on to another mirror after the
        /// stopped attempt returns.
        /// </summary>
        public void StopDownload()
        {
            stopped = true;
            downloader?.Stop();
        }

        /// <summary>
        /// Accepts a user-chosen firmware file only when its MD5 matches LatestRom. That needs a
        /// prior server response, otherwise it returns false.
        /// </summary>
        public bool UpdateLocalFirmwarePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (!File.Exists(path))
            {
                return false;
            }
            if (firmwareResponse?.LatestRom == null)
            {
                return false;
            }
            string md5 = FileTool.GetFileMD5(path);
            Trace.TraceInformation($"compare selected firmware<{path}> md5, local: {md5}, service: {firmwareResponse.LatestRom.md5}");
            bool result = md5.Equals(firmwareResponse.LatestRom.md5, StringComparison.OrdinalIgnoreCase);
            if (result)
            {
                // A mismatching file leaves any earlier firmwarePath in place.
                firmwarePath = path;
            }
            return result;
        }

        /// <summary>
        /// Sideloads firmwarePath with LatestRom.Validate as the extra argument. It needs a prior
        /// successful firmware response and a selected device. The exit code is only logged, and
        /// success is judged by the parsed progress.
        /// </summary>
        public bool Fix()
        {
            // Every value is quoted by QuoteArgument, so paths with spaces stay one argument.
            string arguments = $"-s {QuoteArgument(serialNumber)} sideload {QuoteArgument(firmwarePath)} {QuoteArgument(firmwareResponse.LatestRom.Validate)}";
            fix_progress = 0d;
            try
            {
                var fixProcess = new Process();
                fixProcess.StartInfo.CreateNoWindow = true;
                fixProcess.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                fixProcess.StartInfo.FileName = path_ADB;
                fixProcess.StartInfo.Arguments = arguments;
                fixProcess.StartInfo.UseShellExecute = false;//重定向前需要禁用 shell 执行
                fixProcess.StartInfo.RedirectStandardError = true;
                fixProcess.StartInfo.RedirectStandardOutput = true;
                fixProcess.OutputDataReceived += Process_OutputDataReceived;
                fixProcess.ErrorDataReceived += Process_ErrorDataReceived;
                fixProcess.Start();
                fixProcess.BeginOutputReadLine();
                fixProcess.BeginErrorReadLine();
                // Waits at most 60 minutes for the sideload to exit.
                if (!fixProcess.WaitForExit((int)TimeSpan.FromMinutes(60).TotalMilliseconds))
                {
                    Trace.TraceWarning($"flash miui timeout");
                    return false;
                }
                int exitCode = fixProcess.ExitCode;
                Trace.TraceInformation($"flash miui exit code: {exitCode}, progress: {fix_progress}");
                fixProcess.Close();
                // fix_progress is filled by Process_OutputDataReceived while the process runs.
                return fix_progress > 10;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"fix miui ex: " + ex.Message);
                return false;
            }
        }

        private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Data))
            {
                return;
            }
            Trace.TraceWarning($"fix error: " + e.Data);
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Data))
            {
                return;
            }
            Trace.TraceWarning($"fix output: " + e.Data);
            // A line with '~' and '%' carries progress: the text after the first '~' up to the
            // next '%' must parse as an integer; for example, "(~47%)" gives 47.
            if (e.Data.Contains("~") && e.Data.Contains("%"))
            {
                string percent = e.Data.Split('~')[1].Split('%')[0];
                if (int.TryParse(percent, out int current))
                {
                    EventFixProgress?.Invoke(current);
                    fix_progress = current;
                }
            }
            else if (e.Data.Contains("Total xfer"))
            {
                // When adb prints its transfer summary, the device is rebooted synchronously from
                // inside the output handler.
                string arguments = $"-s {QuoteArgument(serialNumber)} reboot";
                ExecuteCmd(path_ADB, arguments);
            }
        }

        /// <summary>
        /// Wraps the value in double quotes and escapes inner quotes with a backslash; null becomes
        /// "" and a"b becomes "a\"b".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? "").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Runs a tool to completion and returns standard output followed by standard error. A
        /// start failure is logged and gives an empty string.
        /// </summary>
        private string ExecuteCmd(string fileName, string arguments)
        {
            Process process = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = fileName,
                    Arguments = arguments,
                    UseShellExecute = false,//重定向前需要禁用 shell 执行
                    RedirectStandardInput = true,//重定向标准输入
                    RedirectStandardOutput = true,//重定向标准输出
                    RedirectStandardError = true,//重定向错误输出
                    CreateNoWindow = true,//不显示窗口
                }
            };

            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"start \"{fileName}\" ex: " + ex.Message);
                return "";
            }

            // Standard output is read to its end before standard error is read.
            string output = process.StandardOutput.ReadToEnd();
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            process.Close();
            return output + error;
        }
    }
}
