/*
 * Downloads one HTTP URL to a local file through a single-part resumable download and blocks the
 * caller until the transfer ends. Download attaches speed, progress and file-saving observers,
 * starts the transfer, then polls the monitors about once a second to raise DownloadingCallback.
 * The completion and stop handlers set the shared finished flag and signal _finishedEvent to end
 * the loop. Only a Finished state leads to the file being renamed to its target. Stop, Pause and
 * Start act from other threads on the fields left by the running Download.
 */
using Core.Downloader.Business.Contract;
using Core.Downloader.Business.Contract.Enums;
using Core.Downloader.Business.Contract.Events;
using Core.Downloader.Business.Download;
using Core.Downloader.Business.DownloadBuilder;
using Core.Downloader.Business.Observer;
using Core.Downloader.Business.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Utilities.FileOperation;

namespace calriVio.HttpLib
{
    public class Downloader
    {
        /// <summary>
        /// Lets the completion and stop handlers wake the polling loop at once instead of after its
        /// full one-second wait.
        /// </summary>
        private AutoResetEvent _finishedEvent = new AutoResetEvent(false);

        /// <summary>
        /// Ends the polling loop in Download. It is set by both handlers and by Stop, and read by
        /// Start to refuse to resume a finished download.
        /// </summary>
        private bool finished;
        /// <summary>
        /// The file being written; with overwrite on, this is the .download file that Stop deletes.
        /// </summary>
        private FileInfo file;

        private MultiPartDownload multiPartDownload;

        private DownloadToFileSaver dlSaver;

        public event EventHandler<DownloadingInfoEventArgs> DownloadingCallback;
       
        public bool Download(string downloadUrl, string savePath)
        {
            return Download(downloadUrl, savePath, true);
        }

        /// <summary>
        /// Downloads over any file at savePath; a positive expectedSize must be the file's size.
        /// </summary>
        public bool Download(string downloadUrl, string savePath, long expectedSize)
        {
            // With expectedSize 1048576, for example, the result is true only when the download
            // succeeds and the saved file holds exactly 1048576 bytes; the length is never read
            // after a failed download.
            return Download(downloadUrl, savePath) && (expectedSize <= 0 || new FileInfo(savePath).Length == expectedSize);
        }

        public bool Download(string downloadUrl, string savePath, bool isOverWrite)
        {
            return Download(Guid.NewGuid().ToString("N"), downloadUrl, savePath, isOverWrite);
        }

        public bool Download(string taskID, string downloadUrl, string savePath, bool isOverWrite)
        {
            if (string.IsNullOrEmpty(taskID))
            {
                // An empty id gets a hyphenated Guid here, unlike the 32-digit form made by the
                // overload above.
                taskID = Guid.NewGuid().ToString();
            }

            //下载开始预处理
            if (string.IsNullOrEmpty(downloadUrl))
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrEmpty(savePath))
            {
                throw new ArgumentNullException();
            }

            var tempSavePath = savePath;
            if (isOverWrite)
            {
                // With overwrite, data goes to savePath plus .download and any existing target is
                // deleted first; the rename after a finished download puts the file in place.
                tempSavePath = savePath + ".download";
                FileTool.DeleteFile(savePath);
            }

            Uri url = new Uri(downloadUrl);

            //每次下载内容后追加到文件尾部
            file = new FileInfo(tempSavePath);

            SimpleWebRequestBuilder simpleWebRequestBuilder = new SimpleWebRequestBuilder();//主要用于构建Http请求对象
            DownloadChecker downloadChecker = new DownloadChecker();//用于决定停下哪个过期的下载器
            SimpleDownloadBuilder simpleDownloadBuilder = new SimpleDownloadBuilder(simpleWebRequestBuilder, downloadChecker);//用于在下载前对Http请求头赋值
            //可自动恢复的下载器构造器，生成的下载器具有自动恢复功能
            int reconnectSleepTimeMs = 3000;
            int reconnectTimeMs = 5000;
            int maximumRepeat = 10;//下载异常后重连的尝试次数

            finished = false;

            // A leftover temporary file is passed below as the range 0 to its length, so a
            // 307200-byte leftover becomes the range (0, 307200).
            ResumingDownloadBuilder resumingDownloadBuilder = new ResumingDownloadBuilder(reconnectSleepTimeMs, reconnectTimeMs, maximumRepeat, simpleDownloadBuilder);
            //对每一个下载器，都可以先指定缓存（指定断点续传的片段）
            List<DownloadRange> downloadRanges = null;

            //本地文件
            if (File.Exists(tempSavePath))
            {
                //从开始到文件长度 视为这个文件已经下载过
                downloadRanges = new List<DownloadRange>
                {
                    new DownloadRange(0, file.Length)
                };
            }

            int bytesToReadPerCycle = 4096; //每次读取的字节数
            int numberOfParts = 1;

            //构建可续传的下载器
            multiPartDownload = new MultiPartDownload(url, bytesToReadPerCycle, numberOfParts, resumingDownloadBuilder, simpleWebRequestBuilder, downloadChecker, downloadRanges);


            //监控下载速度
            DownloadSpeedMonitor speedMonitor = new DownloadSpeedMonitor(128);
            speedMonitor.Attach(multiPartDownload);

            //监控下载进度
            DownloadProgressMonitor progressMonitor = new DownloadProgressMonitor();
            progressMonitor.Attach(multiPartDownload);

            //将下载数据保存到本地文件
            dlSaver = new DownloadToFileSaver(file);
            // All handlers are attached before Start so that no early event is missed.
            dlSaver.Attach(multiPartDownload);

            //注册下载完成事件
            dlSaver.DownloadCompletedEvent += DlSaver_DownloadCompletedEvent;
            //注册下载中断事件
            multiPartDownload.DownloadStopped += MultiPartDownload_DownloadStopped;

            multiPartDownload.Start();

            // The wait returns early on a Set from a handler. Stop only sets the flag, so the loop
            // can run up to one more second.
            while (!finished)
            {
                long currentProgressInBytes = progressMonitor.GetCurrentProgressInBytes(multiPartDownload);
                long totalFilesizeInBytes = progressMonitor.GetTotalFilesizeInBytes(multiPartDownload);
                int currentBytesPerSecond = speedMonitor.GetCurrentBytesPerSecond();
                // The monitor's fraction is scaled by 100, so 0.5 becomes 50.
                float currentProgressPercentage = progressMonitor.GetCurrentProgressPercentage(multiPartDownload) * 100;

                long currentSize = currentProgressInBytes / 1024;
                long totalDownloadSize = totalFilesizeInBytes / 1024;
                long currentSpeedInKiBPerSecond = currentBytesPerSecond / 1024;
                // For example, 5,000,000 of 10,000,000 bytes at 500,000 B/s gives 4882 of 9765
                // KiB, 488 KiB/s and 10 s left; a speed of zero reports 0 s instead of dividing by
                // zero.
                long remainingTimeInSeconds = currentBytesPerSecond == 0 ? 0 : (totalFilesizeInBytes - currentProgressInBytes) / currentBytesPerSecond; //预计下载剩余时间

                OnDownloadingCallback(new DownloadingInfoEventArgs(taskID, currentSpeedInKiBPerSecond, currentSize, totalDownloadSize, remainingTimeInSeconds, currentProgressPercentage));

                _finishedEvent.WaitOne(1000);   //主线程会在此间隔中等待下载器线程完成下载
            }

            dlSaver.Dispose();

            // finished is also set by Stop and the stop handler, so only a Finished state counts
            // as success; otherwise false is returned without renaming.
            if (finished && multiPartDownload.State == DownloadState.Finished)
            {
                File.Move(tempSavePath, savePath);//下载完成后进行文件重命名
                return true;
            }
            return false;
        }

        private void DlSaver_DownloadCompletedEvent(DownloadEventArgs args)
        {
            args.Download.DetachAllHandlers();
            //该标识变量会使上面的等待循环立即退出，主线程会向下执行：dlSaver.Dispose();
            finished = true;
            _finishedEvent.Set();
            Console.WriteLine("Download has finished!");
        }


        private void MultiPartDownload_DownloadStopped(DownloadEventArgs args)
        {
            // Removing the completion handler keeps a late completion from running after a stop.
            dlSaver.DownloadCompletedEvent -= DlSaver_DownloadCompletedEvent;
            args.Download.DetachAllHandlers();
            //该标识变量会使上面的等待循环立即退出，主线程会向下执行：dlSaver.Dispose();
            finished = true;
            _finishedEvent.Set();
            Console.WriteLine("Download has Cancelled!");
        }

        public void Stop()
        {
            multiPartDownload?.Stop();
            multiPartDownload?.DetachAllHandlers();
            dlSaver?.Dispose();
            // Download exits on its next check of this flag; any error while deleting the partial
            // file below is ignored.
            finished = true;
            if (file != null)
            {
                if (System.IO.File.Exists(file.FullName))
                {
                    try
                    {
                        System.IO.File.Delete(file.FullName);
                    }
                    catch
                    {
                        //忽略错误
                    }
                }
            }
        }
        public void Pause()
        {
            if (multiPartDownload != null)
            {
                // Unhooked while paused, so the pause does not end Download; Start hooks it again.
                multiPartDownload.DownloadStopped -= MultiPartDownload_DownloadStopped;
            }
            multiPartDownload?.Stop();
            dlSaver?.Dispose();
        }
        public void Start()
        {
            // Only a paused download passes: Stop sets finished, Pause does not.
            if (multiPartDownload != null && multiPartDownload.State == DownloadState.Stopped && !finished)
            {
                // The paused download's saver is disposed, so a new one writes the rest to the file.
                dlSaver = new DownloadToFileSaver(file);
                dlSaver.Attach(multiPartDownload);
                dlSaver.DownloadCompletedEvent += DlSaver_DownloadCompletedEvent;
                multiPartDownload.DownloadStopped += MultiPartDownload_DownloadStopped;
            }
            multiPartDownload?.Start();
        }
        #region 自定义方法        
        protected virtual void OnDownloadingCallback(DownloadingInfoEventArgs e)
        {
            DownloadingCallback?.Invoke(this, e);
        }

        protected virtual void OnDownloadCompleted(DownloadCompletedEventArgs e)
        {
        }
        #endregion
    }
}
