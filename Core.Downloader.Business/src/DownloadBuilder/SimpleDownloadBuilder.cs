using Core.Downloader.Business.Utils;
using System;
using System.IO;
using System.Net;

namespace Core.Downloader.Business.DownloadBuilder
{
    /// <summary>
    /// Reads one range of a file over one request and hands each buffer on as it arrives.
    /// </summary>
    public class SimpleDownloadBuilder
    {
        public SimpleDownloadBuilder(SimpleWebRequestBuilder requestBuilder, DownloadChecker downloadChecker)
        {
            RequestBuilder = requestBuilder;
            DownloadChecker = downloadChecker;
        }

        public SimpleWebRequestBuilder RequestBuilder { get; }

        public DownloadChecker DownloadChecker { get; }

        /// <summary>
        /// Reads from..to (to &lt; 0: to the end) and returns the position after the last byte read.
        /// Returns early when isStopped says so.
        /// </summary>
        public long Read(Uri url, long from, long to, int bufferSize, int timeoutMs, Func<bool> isStopped, Action<long, byte[], int> onData)
        {
            HttpWebRequest request = RequestBuilder.CreateRequest(url, from, to, timeoutMs);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                if (from > 0 && response.StatusCode != HttpStatusCode.PartialContent)
                {
                    throw new WebException("The server did not serve the range from " + from);
                }
                byte[] buffer = new byte[bufferSize];
                long position = from;
                int count;
                while (!isStopped() && (to < 0 || position <= to) && (count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    onData(position, buffer, count);
                    position += count;
                }
                return position;
            }
        }
    }
}
