using System;
using System.Diagnostics;
using System.Net.Http;

namespace Core.AndroidSupport.Communicate
{
    /// <summary>
    /// Asks the helper app on the phone about its files.
    /// </summary>
    public class HttpFiles
    {
        private readonly string _ip;

        public HttpFiles(string ip)
        {
            _ip = ip;
        }

        /// <summary>
        /// Has the phone's media library scan a folder, so that files put there show in its apps.
        /// </summary>
        public void RefreshMedia(string path)
        {
            if (string.IsNullOrEmpty(_ip))
            {
                return;
            }
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.GetAsync("http://" + _ip + "/refreshMedia?path=" + Uri.EscapeDataString(path)).GetAwaiter().GetResult().Dispose();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("refresh media " + path + ": " + ex.Message);
            }
        }
    }
}
