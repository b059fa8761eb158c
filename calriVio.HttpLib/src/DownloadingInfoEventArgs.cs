/*
 * A snapshot of a running download, passed to each progress callback: speed, downloaded and total
 * size in KiB, estimated seconds left, percentage and task id. Downloader builds one per polling
 * cycle, turning bytes into KiB by integer division by 1024. The constructor never sets FileName.
 */
using System;

namespace calriVio.HttpLib
{
    public class DownloadingInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Speed comes before the downloaded size here, so callers must keep the argument order;
        /// for example, 500,000 B/s arrives as 488.
        /// </summary>
        public DownloadingInfoEventArgs(string taskID, long currentSpeedInKiBPerSecond, long currentSizeInKiB,
            long totalDownloadSizeInKiB, long remainingTimeInSeconds, float currentProgressInPercent)
        {
            TaskID = taskID;
            CurrentSpeedInKiBPerSecond = currentSpeedInKiBPerSecond;
            CurrentSizeInKiB = currentSizeInKiB;
            TotalDownloadSizeInKiB = totalDownloadSizeInKiB;
            RemainingTimeInSeconds = remainingTimeInSeconds;
            // Downloader has already scaled this by 100, so a fraction of 0.25 arrives as 25.
            CurrentProgressInPercent = currentProgressInPercent;
        }

        /// <summary>
        /// 当前下载速度(Kb)
        /// </summary>
        public long CurrentSpeedInKiBPerSecond { get; }

        /// <summary>
        /// 当前下载文件大小(Kb)
        /// </summary>
        public long CurrentSizeInKiB { get; }

        /// <summary>
        /// 下载文件总大小(Kb)
        /// </summary>
        public long TotalDownloadSizeInKiB { set; get; }

        /// <summary>
        /// 预计剩余下载时长(s)
        /// </summary>
        public long RemainingTimeInSeconds { get; }

        /// <summary>
        /// 下载百分比数值
        /// </summary>
        public float CurrentProgressInPercent { set; get; }

        /// <summary>
        /// 任务编号
        /// </summary>
        public string TaskID { set; get; }

        /// <summary>
        /// 下载文件名
        /// </summary>
        public string FileName { set; get; }
    }
}
