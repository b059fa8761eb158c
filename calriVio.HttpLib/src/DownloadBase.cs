/*
 * Wraps Downloader for IDownload callers. The path-only overload builds a request with a new task
 * id and splits the save path into folder and name. The full overload creates a fresh Downloader,
 * relays its progress to the caller tagged with the task id, and blocks until the download ends.
 * Stop, Pause and Start act on the Downloader of the latest call.
 */
using System;
using Core.Downloader.Business.Contract.Enums;
using System.IO;
using System.Threading;
namespace calriVio.HttpLib
{
    /// <summary>
    /// 下载器
    /// </summary>
    public class DownloadBase : IDownload
    {
        /// <summary>
        /// Replaced on every DownloadFile call and null before the first one, in which case Stop,
        /// Pause and Start do nothing.
        /// </summary>
        private Downloader downloader;

        /// <summary>
        /// 指定单一下载地址下载
        /// </summary>
        /// <param name="downloadUrl"></param>
        /// <param name="savePath"></param>
        public bool DownloadFile(string downloadUrl, string savePath)
        {
            DownloadRequestEntity downloadReqEntity = new DownloadRequestEntity()
            {                
                TaskId = Guid.NewGuid().ToString("N"),
                ChunkSize = 1 << 20,
                Url = downloadUrl,
                CancelToken = new CancellationTokenSource()
            };

            string saveDir = Path.GetDirectoryName(savePath);
            string fileName = Path.GetFileName(savePath);
            return DownloadFile(downloadReqEntity, saveDir, fileName, null);
        }

        /// <summary>
        /// 指定下载地址
        /// </summary>
        /// <param name="downloadUrl"></param>
        /// <returns></returns>
        public bool DownloadFile(DownloadRequestEntity downloadReqEntity, string saveDir, string fileName, Action<double, long, double, string> progress)
        {
            string downloadUrl = downloadReqEntity.Url;
            try
            {
                string saveFile = Path.Combine(saveDir, fileName);
                downloader = new Downloader();                
                downloader.DownloadingCallback += (sender, e) =>
                {
                    // The callback receives the percentage, the downloaded KiB, the speed in KiB/s
                    // and the task id, in that order; with a null progress nothing is reported.
                    progress?.Invoke(e.CurrentProgressInPercent, e.CurrentSizeInKiB, e.CurrentSpeedInKiBPerSecond, downloadReqEntity.TaskId);
                };
                return downloader.Download(downloadUrl, saveFile);               
            }
            catch (Exception)
            {
            }

            // Reached when an exception is swallowed, for example an empty or unparsable URL
            // rejected by Downloader, so any failure is reported as false.
            return false;
        }

        public void Stop()
        {            
            downloader?.Stop();
        }

        public void Pause()
        {
            downloader?.Pause();            
        }

        public void Start()
        {           
            downloader?.Start();
        }
    }
}
