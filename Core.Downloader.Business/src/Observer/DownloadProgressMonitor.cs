using Core.Downloader.Business.Contract;
using Core.Downloader.Business.Contract.Events;
using System.Collections.Concurrent;

namespace Core.Downloader.Business.Observer
{
    /// <summary>
    /// Counts the bytes each attached download has, the ones already on disk included.
    /// </summary>
    public class DownloadProgressMonitor
    {
        private readonly ConcurrentDictionary<IDownload, long> progress = new ConcurrentDictionary<IDownload, long>();

        public void Attach(IDownload download)
        {
            progress[download] = 0;
            download.DownloadStarted += args => progress[args.Download] = args.Offset;
            download.DataReceived += args => progress.AddOrUpdate(args.Download, args.Count, (d, done) => done + args.Count);
        }

        public long GetCurrentProgressInBytes(IDownload download)
        {
            return progress.TryGetValue(download, out long done) ? done : 0;
        }

        public long GetTotalFilesizeInBytes(IDownload download)
        {
            return download.TotalSize < 0 ? 0 : download.TotalSize;
        }

        /// <summary>
        /// A fraction from 0 to 1; 0 while the size is not known.
        /// </summary>
        public float GetCurrentProgressPercentage(IDownload download)
        {
            long total = GetTotalFilesizeInBytes(download);
            return total == 0 ? 0 : (float)GetCurrentProgressInBytes(download) / total;
        }
    }
}
