using calriVio.HttpLib;
using Project.Shell.Utilities.UpdateConfig;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text.Json;

namespace Project.Shell.Utilities
{
    /// <summary>
    /// The program's side of the update server: reads the update data (the latest version, the
    /// address of its package, the exit coupons) into AutoUpdate, and downloads the package.
    /// The update data is JSON: {"Version": "2.0.0", "DownloadUrl": "...", "Coupons": {"en": "..."}};
    /// a DownloadUrl relative to the server is taken from the server.
    /// </summary>
    public class ConfigManager
    {
        private const string UpdateHost = "https://calrivio-resource.com";
        private const string UpdateDataPath = "update/update.json";

        private Downloader _downloader;

        /// <summary>
        /// The setting that points the update check at another server (scheme, host and port, e.g.
        /// "http://127.0.0.1:8080"); taken from the environment variable UPDATE_SERVER. Empty: the
        /// program's own host.
        /// </summary>
        public static string ServerAddress { get; set; } = Environment.GetEnvironmentVariable("UPDATE_SERVER");

        /// <summary>
        /// Reads the update data from the update server into AutoUpdate.Instance; false when it
        /// could not be read.
        /// </summary>
        public bool LoadConfig()
        {
            string server = (string.IsNullOrEmpty(ServerAddress) ? UpdateHost : ServerAddress.TrimEnd('/')) + "/";
            try
            {
                string json;
                using (HttpClient client = new HttpClient())
                {
                    json = client.GetStringAsync(server + UpdateDataPath).GetAwaiter().GetResult();
                }
                JsonElement data = JsonDocument.Parse(json).RootElement;
                AutoUpdate.Instance.Version = Version.Parse(data.GetProperty("Version").GetString());
                AutoUpdate.Instance.DownloadUrl = data.TryGetProperty("DownloadUrl", out JsonElement url) ? new Uri(new Uri(server), url.GetString()).ToString() : "";
                AutoUpdate.Instance.CouponDict = data.TryGetProperty("Coupons", out JsonElement coupons) ? coupons.Deserialize<Dictionary<string, string>>() : null;
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("ConfigManager: update data not read, " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The address of the latest version's package, read from the update server; empty when
        /// the server could not be read.
        /// </summary>
        public string DownLoadURL()
        {
            return LoadConfig() ? AutoUpdate.Instance.DownloadUrl : "";
        }

        /// <summary>
        /// Downloads url to savePath on the calling thread. progress gets the percent, the KiB
        /// received, the speed in KiB/s and the task id about once a second. True when the whole
        /// file arrived.
        /// </summary>
        public bool DownloadFile(string url, string savePath, Action<double, long, double, string> progress)
        {
            _downloader = new Downloader();
            _downloader.DownloadingCallback += (sender, e) => progress?.Invoke(e.CurrentProgressInPercent, e.CurrentSizeInKiB, e.CurrentSpeedInKiBPerSecond, e.TaskID);
            return _downloader.Download(url, savePath);
        }

        public void StopDownload()
        {
            _downloader?.Stop();
        }
    }
}
