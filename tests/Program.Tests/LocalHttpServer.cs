using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Program.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 for the tests: serves the files it is given (with Range),
    /// answers 404 for any other path and records the Range headers it was sent.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly IDictionary<string, byte[]> files;

        public LocalHttpServer(IDictionary<string, byte[]> files, int delayPerChunkMs = 0)
        {
            this.files = files;
            DelayPerChunkMs = delayPerChunkMs;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; }

        public int DelayPerChunkMs { get; set; }

        public ConcurrentQueue<string> Ranges { get; } = new ConcurrentQueue<string>();

        public string Url(string path)
        {
            return $"http://127.0.0.1:{Port}/{path}";
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                HttpListenerResponse response = context.Response;
                if (!files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out byte[] data))
                {
                    response.StatusCode = 404;
                    response.Close();
                    return;
                }
                long from = 0, to = data.Length - 1;
                string range = context.Request.Headers["Range"];
                if (range != null)
                {
                    Ranges.Enqueue(range);
                    string[] bounds = range.Substring("bytes=".Length).Split('-');
                    from = long.Parse(bounds[0]);
                    to = bounds[1].Length > 0 ? Math.Min(long.Parse(bounds[1]), to) : to;
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", $"bytes {from}-{to}/{data.Length}");
                }
                response.ContentLength64 = to - from + 1;
                for (long offset = from; offset <= to; offset += 4096)
                {
                    response.OutputStream.Write(data, (int)offset, (int)Math.Min(4096, to - offset + 1));
                    Thread.Sleep(DelayPerChunkMs);
                }
                response.Close();
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
