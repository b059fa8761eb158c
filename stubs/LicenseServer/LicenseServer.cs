// Stand-in for the licence server that activates and binds licence codes. The real server cannot
// be had, so this one refuses every request, whatever it is sent: it answers each POST with
// {"error": ...} naming the request it refused, and grants no order and no product.
// Usage: LicenseServer [port]   (prints its address; point LICENSE_SERVER at it)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace LicenseServer
{
    public class LicenseServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Base address, e.g. http://127.0.0.1:5000 (no trailing slash).
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// "METHOD /path" of every request received, in order.
        /// </summary>
        public List<string> Requests { get; } = new List<string>();

        public LicenseServer(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Listen);
        }

        public static void Main(string[] args)
        {
            using (LicenseServer server = new LicenseServer(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                Console.WriteLine(server.Url);
                Console.In.ReadToEnd();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string path = context.Request.Url.AbsolutePath;
                lock (Requests)
                {
                    Requests.Add(context.Request.HttpMethod + " " + path);
                }
                new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { error = "The licence server refused " + path.Trim('/') + ": no valid licence for this code." }));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
