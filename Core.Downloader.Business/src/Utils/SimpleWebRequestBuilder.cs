using System;
using System.Net;

namespace Core.Downloader.Business.Utils
{
    /// <summary>
    /// Builds the HTTP requests of a download, with a Range header for a part or a resume.
    /// </summary>
    public class SimpleWebRequestBuilder
    {
        public HttpWebRequest CreateRequest(Uri url, long from, long to, int timeoutMs)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = timeoutMs;
            request.ReadWriteTimeout = timeoutMs;
            if (to >= from)
            {
                request.AddRange(from, to);
            }
            else if (from > 0)
            {
                request.AddRange(from);
            }
            return request;
        }
    }
}
