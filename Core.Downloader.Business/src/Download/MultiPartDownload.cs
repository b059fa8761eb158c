using Core.Downloader.Business.Contract;
using Core.Downloader.Business.Contract.Enums;
using Core.Downloader.Business.Contract.Events;
using Core.Downloader.Business.DownloadBuilder;
using Core.Downloader.Business.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Core.Downloader.Business.Download
{
    /// <summary>
    /// Downloads a file in numberOfParts ranges, one after the other, on a background thread,
    /// skipping the bytes already downloaded when the server serves ranges.
    /// </summary>
    public class MultiPartDownload : IDownload
    {
        private readonly int bufferSize;
        private readonly int numberOfParts;
        private readonly ResumingDownloadBuilder downloadBuilder;
        private readonly SimpleWebRequestBuilder requestBuilder;
        private readonly DownloadChecker downloadChecker;
        private readonly List<DownloadRange> alreadyDownloadedRanges;
        private volatile bool stopRequested;
        private volatile DownloadState state = DownloadState.Initialized;

        public MultiPartDownload(Uri url, int bufferSize, int numberOfParts, ResumingDownloadBuilder downloadBuilder, SimpleWebRequestBuilder requestBuilder, DownloadChecker downloadChecker, List<DownloadRange> alreadyDownloadedRanges)
        {
            Url = url;
            this.bufferSize = bufferSize;
            this.numberOfParts = Math.Max(1, numberOfParts);
            this.downloadBuilder = downloadBuilder;
            this.requestBuilder = requestBuilder;
            this.downloadChecker = downloadChecker;
            this.alreadyDownloadedRanges = alreadyDownloadedRanges ?? new List<DownloadRange>();
            TotalSize = -1;
        }

        public Uri Url { get; }

        public DownloadState State
        {
            get { return state; }
        }

        public long TotalSize { get; private set; }

        public event DownloadEventHandler DownloadStarted;

        public event DownloadEventHandler DataReceived;

        public event DownloadEventHandler DownloadCompleted;

        public event DownloadEventHandler DownloadStopped;

        public void Start()
        {
            if (state == DownloadState.Running)
            {
                return;
            }
            stopRequested = false;
            state = DownloadState.Running;
            Thread thread = new Thread(Run) { IsBackground = true, Name = "MultiPartDownload" };
            thread.Start();
        }

        public void Stop()
        {
            stopRequested = true;
            if (state == DownloadState.Running || state == DownloadState.Initialized)
            {
                state = DownloadState.Stopped;
                DownloadStopped?.Invoke(new DownloadEventArgs(this));
            }
        }

        public void DetachAllHandlers()
        {
            DownloadStarted = null;
            DataReceived = null;
            DownloadCompleted = null;
            DownloadStopped = null;
        }

        private void Run()
        {
            try
            {
                TotalSize = downloadChecker.GetFileSize(requestBuilder, Url, downloadBuilder.TimeoutMs, out bool supportsRange);
                // Only the run of bytes that starts at 0 counts as downloaded; without range
                // support the file is fetched again from the start.
                long start = supportsRange ? alreadyDownloadedRanges.Where(r => r.Start == 0).Select(r => r.Length).DefaultIfEmpty(0).Max() : 0;
                if (TotalSize >= 0)
                {
                    start = Math.Min(start, TotalSize);
                }
                DownloadStarted?.Invoke(new DownloadEventArgs(this, start));
                if (TotalSize < 0 || !supportsRange)
                {
                    Read(start, -1);
                }
                else
                {
                    long partSize = Math.Max(1, (TotalSize - start + numberOfParts - 1) / numberOfParts);
                    for (long from = start; from < TotalSize && !stopRequested; from += partSize)
                    {
                        Read(from, Math.Min(from + partSize, TotalSize) - 1);
                    }
                }
                if (!stopRequested)
                {
                    state = DownloadState.Finished;
                    DownloadCompleted?.Invoke(new DownloadEventArgs(this, TotalSize));
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"Download {Url} failed: {ex.Message}");
                Stop();
            }
        }

        private void Read(long from, long to)
        {
            downloadBuilder.Read(Url, from, to, bufferSize, () => stopRequested, (offset, data, count) =>
            {
                DataReceived?.Invoke(new DownloadEventArgs(this, offset, data, count));
            });
        }
    }
}
