using System;
using System.IO;
using System.Net;
using System.Text;

namespace calriVio.HttpLib
{
    /// <summary>
    /// Sends a form to a server and returns its reply as text.
    /// </summary>
    public class NetClient
    {
        /// <summary>
        /// The setting that points every request at another server (scheme, host and port, e.g.
        /// "http://127.0.0.1:8080"); taken from the environment variable NETCLIENT_SERVER. Empty:
        /// the host the caller names.
        /// </summary>
        public static string ServerAddress { get; set; } = Environment.GetEnvironmentVariable("NETCLIENT_SERVER");

        /// <summary>
        /// POSTs body as application/x-www-form-urlencoded to host+path, over HTTPS when isHttps is
        /// set; keepAlive keeps the connection open for the next request. Returns the reply body.
        /// </summary>
        public string POST(string body, string host, string path, bool isHttps, bool keepAlive)
        {
            string address = string.IsNullOrEmpty(ServerAddress) ? (isHttps ? "https://" : "http://") + host : ServerAddress.TrimEnd('/');
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address + path);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.KeepAlive = keepAlive;
            byte[] data = Encoding.UTF8.GetBytes(body ?? string.Empty);
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
