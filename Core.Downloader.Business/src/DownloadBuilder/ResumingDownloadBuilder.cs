using System;
using System.Diagnostics;
using System.Net;
using System.Threading;

namespace Core.Downloader.Business.DownloadBuilder
{
    /// <summary>
    /// Reads a range like SimpleDownloadBuilder and, when the connection fails, reconnects from the
    /// last byte received, up to maxRepeat times.
    /// </summary>
    public class ResumingDownloadBuilder
    {
        private readonly int reconnectSleepMs;
        private readonly int timeoutMs;
        private readonly int maxRepeat;

        public ResumingDownloadBuilder(int reconnectSleepMs, int reconnectTimeMs, int maxRepeat, SimpleDownloadBuilder downloadBuilder)
        {
            this.reconnectSleepMs = reconnectSleepMs;
            this.timeoutMs = reconnectTimeMs;
            this.maxRepeat = maxRepeat;
            DownloadBuilder = downloadBuilder;
        }

        public SimpleDownloadBuilder DownloadBuilder { get; }

        public int TimeoutMs
        {
            get { return timeoutMs; }
        }

        /// <summary>
        /// Reads from..to (to &lt; 0: to the end); throws the last error once the retries are used up.
        /// A reply that the file is missing or refused (4xx) is not retried.
        /// </summary>
        public long Read(Uri url, long from, long to, int bufferSize, Func<bool> isStopped, Action<long, byte[], int> onData)
        {
            long position = from;
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return DownloadBuilder.Read(url, position, to, bufferSize, timeoutMs, isStopped, (offset, data, count) =>
                    {
                        onData(offset, data, count);
                        position = offset + count;
                    });
                }
                catch (Exception ex) when (attempt < maxRepeat && !isStopped() && !IsRefused(ex))
                {
                    Trace.TraceWarning($"Download {url} failed at {position}, reconnecting ({attempt + 1}/{maxRepeat}): {ex.Message}");
                    Thread.Sleep(reconnectSleepMs);
                }
            }
        }

        private static bool IsRefused(Exception ex)
        {
            return ex is WebException webException && webException.Response is HttpWebResponse response && (int)response.StatusCode >= 400 && (int)response.StatusCode < 500;
        }
    }
}
