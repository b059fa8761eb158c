using Core.Downloader.Business.Contract;

namespace Core.Downloader.Business.Contract.Events
{
    public delegate void DownloadEventHandler(DownloadEventArgs args);

    public class DownloadEventArgs
    {
        public DownloadEventArgs(IDownload download, long offset = 0, byte[] data = null, int count = 0)
        {
            Download = download;
            Offset = offset;
            Data = data;
            Count = count;
        }

        public IDownload Download { get; }

        /// <summary>
        /// Where the data belongs in the file; on DownloadStarted, the bytes already there.
        /// </summary>
        public long Offset { get; }

        public byte[] Data { get; }

        public int Count { get; }
    }
}
