// Stand-in for the helper app on an Android phone, as a local HTTP server on 127.0.0.1 that keeps
// what it is sent in the stand-in phone's folder (the one adb.exe plays: <phones>/<serial>). The
// phone's storage is the folder's "fs" subfolder ("/sdcard" is "/storage/emulated/0").
//   POST /uploadFile?path=<p>              stores the request body as file <p>
//   POST /uploadFile?path=<p>&source=<s>   copies the phone's file <s> to <p>
//   POST /restore?category=<c>             decodes the body (an IMBDevice message) and writes it as
//                                          JSON to restored/<c>.json
//   GET  /refreshMedia?path=<p>            adds <p> to the file media_scanned
//   GET  /download?path=<p>                answers the phone's file <p> (Range answered 206)
// It writes its port to the phone's file helper_port, which adb.exe answers "forward" with.
// Usage: PhoneHelper <phone folder> [port]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Google.Protobuf;
using Service.Export.ExportService.Android;

namespace PhoneHelper
{
    public sealed class PhoneHelper : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _phone;

        public int Port { get; }

        public PhoneHelper(string phoneFolder, int port = 0)
        {
            _phone = Path.GetFullPath(phoneFolder);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Directory.CreateDirectory(_phone);
            File.WriteAllText(Path.Combine(_phone, "helper_port"), port + "\n");
            Task.Run(Listen);
        }

        public static void Main(string[] args)
        {
            using (PhoneHelper helper = new PhoneHelper(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("http://127.0.0.1:" + helper.Port);
                Console.In.ReadToEnd();
            }
        }

        /// <summary>
        /// The local file that stands for a path on the phone.
        /// </summary>
        private string PhoneFile(string phonePath)
        {
            string path = Regex.Replace(phonePath ?? "", "^/sdcard(?=/|$)", "/storage/emulated/0");
            return Path.Combine(_phone, "fs", path.TrimStart('/'));
        }

        public void Dispose()
        {
            _listener.Close();
            File.Delete(Path.Combine(_phone, "helper_port"));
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
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            try
            {
                string path = request.QueryString["path"];
                switch (request.HttpMethod + " " + request.Url.AbsolutePath)
                {
                    case "POST /uploadFile":
                        string target = PhoneFile(path);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        string source = request.QueryString["source"];
                        if (source != null)
                        {
                            File.Copy(PhoneFile(source), target, true);
                        }
                        else
                        {
                            using (FileStream file = File.Create(target))
                            {
                                request.InputStream.CopyTo(file);
                            }
                        }
                        break;
                    case "POST /restore":
                        IMBDevice device = IMBDevice.Parser.ParseFrom(request.InputStream);
                        Directory.CreateDirectory(Path.Combine(_phone, "restored"));
                        File.WriteAllText(Path.Combine(_phone, "restored", request.QueryString["category"] + ".json"), JsonFormatter.Default.Format(device));
                        break;
                    case "GET /refreshMedia":
                        File.AppendAllText(Path.Combine(_phone, "media_scanned"), path + "\n");
                        break;
                    case "GET /download":
                        Send(response, request.Headers["Range"], File.ReadAllBytes(PhoneFile(path)));
                        break;
                    default:
                        response.StatusCode = 404;
                        break;
                }
            }
            catch (FileNotFoundException)
            {
                response.StatusCode = 404;
            }
            catch (Exception ex)
            {
                response.StatusCode = 400;
                Console.Error.WriteLine(request.Url + ": " + ex.Message);
            }
            response.Close();
        }

        private static void Send(HttpListenerResponse response, string range, byte[] data)
        {
            long start = 0;
            long end = data.Length - 1;
            Match match = Regex.Match(range ?? "", @"bytes=(\d+)-(\d*)");
            if (match.Success)
            {
                start = long.Parse(match.Groups[1].Value);
                end = match.Groups[2].Value == "" ? end : Math.Min(end, long.Parse(match.Groups[2].Value));
                response.StatusCode = 206;
                response.AddHeader("Content-Range", $"bytes {start}-{end}/{data.Length}");
            }
            response.ContentLength64 = end - start + 1;
            response.OutputStream.Write(data, (int)start, (int)(end - start + 1));
        }
    }
}
