// Stand-in for the firmware servers the program talks to, as one local HTTP server on 127.0.0.1
// that answers from a folder of firmware files:
//   POST /updates/miotaV3.php   the Xiaomi update server: decrypts the request (AES-128-CBC, the
//                               key and IV the program uses) and answers, encrypted the same way,
//                               with the newest file under miui/<version>/ that fits the phone:
//                               named miui_<DEVICE>[Global]_<version>_..._<release>.0.zip, "Global"
//                               for zone 2, without for zone 1.
//   GET  /firmware              the Samsung firmware catalogue: one entry per file under samsung/
//                               named <Model>_<Region>_<PDA>_<CSC>_<CP>.zip
//   GET  /firmware/<m>/<r>/<p>  the samfw page of that firmware: answers its file's download link
//   GET  /<path>                the download mirrors and file host: the file at <folder>/<path>,
//                               with Range requests answered 206
// Usage: FirmwareServer <folder> [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace FirmwareServer
{
    public class FirmwareServer : IDisposable
    {
        private const string Key = "YOUR_OTA_AES_KEY";
        private const string IV = "0102030405060708";
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;

        /// <summary>
        /// Base address, e.g. http://127.0.0.1:5000 (no trailing slash).
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// "METHOD /path" of every request served, in order.
        /// </summary>
        public List<string> Requests { get; } = new List<string>();

        public FirmwareServer(string folder, int port = 0)
        {
            _folder = Path.GetFullPath(folder);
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
            using (FirmwareServer server = new FirmwareServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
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
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            lock (Requests)
            {
                Requests.Add(request.HttpMethod + " " + path);
            }
            try
            {
                string[] parts = path.Trim('/').Split('/');
                if (request.HttpMethod == "POST" && path == "/updates/miotaV3.php")
                {
                    string body = new StreamReader(request.InputStream).ReadToEnd();
                    WriteText(response, Encrypt(MiuiAnswer(Decrypt(HttpUtility.ParseQueryString(body)["q"]))));
                }
                else if (path == "/firmware")
                {
                    WriteText(response, JsonSerializer.Serialize(SamsungFiles().Select(f => f.Split('_')).Select(p => new { Model = p[0], Region = p[1], PDA = p[2], CSC = p[3], ModemCP = p[4] })));
                }
                else if (parts.Length == 4 && parts[0] == "firmware")
                {
                    string file = SamsungFiles().FirstOrDefault(f => f.StartsWith(parts[1] + "_" + parts[2] + "_" + parts[3] + "_"));
                    if (file == null)
                    {
                        response.StatusCode = 404;
                    }
                    else
                    {
                        WriteText(response, Url + "/samsung/" + Uri.EscapeDataString(file + ".zip"));
                    }
                }
                else
                {
                    ServeFile(request, response, Path.GetFullPath(Path.Combine(_folder, path.TrimStart('/'))));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(path + ": " + ex.Message);
                response.StatusCode = 500;
            }
            try
            {
                response.Close();
            }
            catch (Exception)
            {
            }
        }

        private IEnumerable<string> SamsungFiles()
        {
            string dir = Path.Combine(_folder, "samsung");
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.zip").Select(Path.GetFileNameWithoutExtension).OrderBy(f => f) : Enumerable.Empty<string>();
        }

        /// <summary>
        /// The reply to a decrypted update request: LatestRom names the newest file that fits its
        /// device (d), release (c) and zone, null when none fits; CurrentRom the one of the phone's
        /// own version (v, e.g. MIUI-V12.0.2.0 for V12.0.2.0.QFAMIXM), else the same file.
        /// </summary>
        private string MiuiAnswer(string requestJson)
        {
            JsonElement info = JsonDocument.Parse(requestJson).RootElement;
            string device = info.GetProperty("d").GetString() ?? "";
            string release = info.GetProperty("c").GetString();
            bool global = info.GetProperty("options").GetProperty("zone").GetString() == "2";
            string dir = Path.Combine(_folder, "miui");
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.zip", SearchOption.AllDirectories).Where(f =>
            {
                string name = Path.GetFileName(f);
                return name.StartsWith("miui_" + device.ToUpperInvariant(), StringComparison.Ordinal)
                    && name.EndsWith("_" + release + ".0.zip", StringComparison.Ordinal)
                    && name.Contains("Global") == global;
            }).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
            string file = files.LastOrDefault();
            if (file == null)
            {
                return "{\"CurrentRom\":null,\"LatestRom\":null}";
            }
            string own = (info.GetProperty("v").GetString() ?? "").Replace("MIUI-", "") + ".";
            string current = files.FirstOrDefault(f => Path.GetFileName(Path.GetDirectoryName(f)).StartsWith(own, StringComparison.Ordinal)) ?? file;
            object Rom(string path)
            {
                string md5 = Md5Hex(File.ReadAllBytes(path));
                return new
                {
                    device = device,
                    md5 = md5,
                    filename = Path.GetFileName(path),
                    filesize = new FileInfo(path).Length.ToString(),
                    version = Path.GetFileName(Path.GetDirectoryName(path)),
                    Validate = ValidateToken(info.GetProperty("sn").GetString(), md5)
                };
            }
            return JsonSerializer.Serialize(new { CurrentRom = Rom(current), LatestRom = Rom(file) });
        }

        /// <summary>
        /// The token the phone checks before it accepts a sideload: MD5 of "<serial>:<file md5>".
        /// </summary>
        public static string ValidateToken(string serial, string md5)
        {
            return Md5Hex(Encoding.UTF8.GetBytes(serial + ":" + md5));
        }

        private static string Md5Hex(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(Key);
            aes.IV = Encoding.UTF8.GetBytes(IV);
            return aes;
        }

        private static string Encrypt(string text)
        {
            using (Aes aes = CreateAes())
            {
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV));
            }
        }

        private static string Decrypt(string base64)
        {
            using (Aes aes = CreateAes())
            {
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(base64), aes.IV));
            }
        }

        private static void WriteText(HttpListenerResponse response, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }

        private void ServeFile(HttpListenerRequest request, HttpListenerResponse response, string file)
        {
            if (!file.StartsWith(_folder) || !File.Exists(file))
            {
                response.StatusCode = 404;
                return;
            }
            using (FileStream stream = File.OpenRead(file))
            {
                long start = 0;
                long end = stream.Length - 1;
                string range = request.Headers["Range"];
                if (!string.IsNullOrEmpty(range) && range.StartsWith("bytes="))
                {
                    string[] bounds = range.Substring(6).Split('-');
                    start = long.Parse(bounds[0]);
                    if (bounds[1].Length > 0)
                    {
                        end = Math.Min(end, long.Parse(bounds[1]));
                    }
                    if (start > end)
                    {
                        response.StatusCode = 416;
                        response.AddHeader("Content-Range", "bytes */" + stream.Length);
                        return;
                    }
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + stream.Length);
                }
                response.AddHeader("Accept-Ranges", "bytes");
                response.ContentType = "application/octet-stream";
                response.ContentLength64 = end - start + 1;
                if (request.HttpMethod == "HEAD")
                {
                    return;
                }
                stream.Position = start;
                byte[] buffer = new byte[81920];
                long left = end - start + 1;
                int read;
                while (left > 0 && (read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    response.OutputStream.Write(buffer, 0, read);
                    left -= read;
                }
            }
        }
    }
}
