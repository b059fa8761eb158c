using System;
using System.Net;

namespace Core.Downloader.Business.Utils
{
    /// <summary>
    /// Asks the server for the first byte of a file, to learn its size and whether it serves ranges.
    /// </summary>
    public class DownloadChecker
    {
        /// <summary>
        /// The file's size, or -1 when the server does not say; throws WebException when the file
        /// cannot be had.
        /// </summary>
        public long GetFileSize(SimpleWebRequestBuilder requestBuilder, Uri url, int timeoutMs, out bool supportsRange)
        {
            HttpWebRequest request = requestBuilder.CreateRequest(url, 0, 0, timeoutMs);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                supportsRange = response.StatusCode == HttpStatusCode.PartialContent;
                string contentRange = response.Headers[HttpResponseHeader.ContentRange];
                if (supportsRange && contentRange != null && long.TryParse(contentRange.Substring(contentRange.LastIndexOf('/') + 1), out long size))
                {
                    return size;
                }
                return supportsRange ? -1 : response.ContentLength;
            }
        }
    }
}
