using Core.Downloader.Business.Contract.Enums;
using Core.Downloader.Business.Contract.Events;
using System;

namespace Core.Downloader.Business.Contract
{
    /// <summary>
    /// One download of the engine: it runs in the background once started and tells its observers
    /// what it receives.
    /// </summary>
    public interface IDownload
    {
        Uri Url { get; }

        DownloadState State { get; }

        /// <summary>
        /// The file's size in bytes, or -1 while it is not known.
        /// </summary>
        long TotalSize { get; }

        event DownloadEventHandler DownloadStarted;

        event DownloadEventHandler DataReceived;

        event DownloadEventHandler DownloadCompleted;

        event DownloadEventHandler DownloadStopped;

        void Start();

        void Stop();

        void DetachAllHandlers();
    }
}
