using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Core.AndroidSupport.Communicate.Restore
{
    /// <summary>
    /// Sends files and data to the helper app on the phone over HTTP (its address is "host:port",
    /// reached through adb's port forwarding): POST /uploadFile?path=&lt;path on the phone&gt; with the
    /// file as body, or with &amp;source=&lt;path on the phone&gt; to copy a file the phone already has;
    /// POST /restore?category=&lt;category&gt; with the messages to restore as body. Success is a 2xx
    /// answer.
    /// </summary>
    public class HttpRestore
    {
        private readonly string _ip;
        private CancellationTokenSource _cancel = new CancellationTokenSource();

        /// <summary>
        /// Percent (0-100) of the current upload, with the name of what is sent.
        /// </summary>
        public event Action<string, double> UploadProgressEvent;

        public HttpRestore(string ip, bool isRestore)
        {
            _ip = ip;
        }

        /// <summary>
        /// Copies a file the phone already holds at phonePath to savePath on the phone.
        /// </summary>
        public bool UploadFile(string phonePath, string savePath)
        {
            return Post("/uploadFile?path=" + Uri.EscapeDataString(savePath ?? "") + "&source=" + Uri.EscapeDataString(phonePath ?? ""), null, savePath, 0);
        }

        /// <summary>
        /// Sends the local file to savePath on the phone; an empty localPath copies phonePath on the phone.
        /// </summary>
        public bool UploadFile(string phonePath, string localPath, string savePath)
        {
            if (string.IsNullOrEmpty(localPath))
            {
                return UploadFile(phonePath, savePath);
            }
            return Post("/uploadFile?path=" + Uri.EscapeDataString(savePath ?? ""), localPath, savePath, 0);
        }

        /// <summary>
        /// Sends the file cacheDir + relativePath (the serialized messages) to be restored as the category.
        /// </summary>
        public bool UploadInfo(string phonePath, object category, string cacheDir, string relativePath, int timeout)
        {
            return Post("/restore?category=" + Uri.EscapeDataString(category.ToString()), cacheDir + relativePath, category.ToString(), timeout);
        }

        /// <summary>
        /// Stops the upload under way without telling the phone.
        /// </summary>
        public void SkipThreadWithoutRequest()
        {
            _cancel.Cancel();
        }

        private bool Post(string query, string localPath, string name, int timeoutMs)
        {
            if (string.IsNullOrEmpty(_ip) || _cancel.IsCancellationRequested)
            {
                return false;
            }
            try
            {
                using (HttpClient client = new HttpClient { Timeout = timeoutMs > 0 ? TimeSpan.FromMilliseconds(timeoutMs) : Timeout.InfiniteTimeSpan })
                using (Stream body = localPath == null ? new MemoryStream() : File.OpenRead(localPath))
                using (HttpContent content = new ProgressContent(body, p => UploadProgressEvent?.Invoke(name, p)))
                using (HttpResponseMessage response = client.PostAsync("http://" + _ip + query, content, _cancel.Token).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Trace.TraceWarning($"upload {query}: {(int)response.StatusCode}");
                    }
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"upload {query}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// A request body sent in pieces, reporting the percent sent after each.
        /// </summary>
        private class ProgressContent : HttpContent
        {
            private readonly Stream _body;
            private readonly Action<double> _progress;

            public ProgressContent(Stream body, Action<double> progress)
            {
                _body = body;
                _progress = progress;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                byte[] buffer = new byte[81920];
                long sent = 0;
                int read;
                while ((read = await _body.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, read);
                    sent += read;
                    _progress(sent * 100.0 / _body.Length);
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                length = _body.Length;
                return true;
            }
        }
    }
}
