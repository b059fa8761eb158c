using System;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Program.Tests
{
    /// <summary>
    /// A temporary folder with a firmware server answering from it, a phones folder for the
    /// adb/fix_m/flash stand-ins ($PHONES_DIR) and the cmd.exe stand-in on PATH. Test classes using
    /// it share the collection "Stand-in phones", so they do not run at the same time.
    /// </summary>
    public sealed class FirmwareFixture : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "fw-" + Guid.NewGuid().ToString("N"));
        public string Served => Path.Combine(Root, "served");
        public string Phones => Path.Combine(Root, "phones");
        public FirmwareServer.FirmwareServer Server { get; }

        public FirmwareFixture()
        {
            Directory.CreateDirectory(Served);
            Directory.CreateDirectory(Phones);
            Server = new FirmwareServer.FirmwareServer(Served);
            Environment.SetEnvironmentVariable("PHONES_DIR", Phones);
            string stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs");
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.StartsWith(stubs))
            {
                Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
            }
        }

        public string Phone(string serial, string state)
        {
            string dir = Path.Combine(Phones, serial);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "state"), state + "\n");
            return dir;
        }

        public string Read(string serial, string name)
        {
            string path = Path.Combine(Phones, serial, name);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }

        /// <summary>
        /// Writes a tar (Samsung .tar.md5 form: tar, then its MD5 line) holding empty images.
        /// </summary>
        public static void WriteTar(string path, params string[] images)
        {
            using (FileStream stream = File.Create(path))
            {
                using (TarWriter writer = new TarWriter(stream, TarEntryFormat.Ustar, true))
                {
                    foreach (string image in images)
                    {
                        writer.WriteEntry(new UstarTarEntry(TarEntryType.RegularFile, image) { DataStream = new MemoryStream(Encoding.UTF8.GetBytes(image)) });
                    }
                }
                byte[] md5 = Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef  " + Path.GetFileName(path) + "\n");
                stream.Write(md5, 0, md5.Length);
            }
        }

        /// <summary>
        /// Writes a Samsung firmware package: AP (with the given images), BL, CP and CSC tars.
        /// </summary>
        public static void WriteSamsungPackage(string zipPath, string pda, params string[] apImages)
        {
            string dir = zipPath + ".parts";
            Directory.CreateDirectory(dir);
            WriteTar(Path.Combine(dir, "AP_" + pda + ".tar.md5"), apImages);
            WriteTar(Path.Combine(dir, "BL_" + pda + ".tar.md5"), "sboot.bin");
            WriteTar(Path.Combine(dir, "CP_" + pda + ".tar.md5"), "modem.bin");
            WriteTar(Path.Combine(dir, "CSC_" + pda + ".tar.md5"), "cache.img");
            Directory.CreateDirectory(Path.GetDirectoryName(zipPath));
            File.Delete(zipPath);
            ZipFile.CreateFromDirectory(dir, zipPath);
            Directory.Delete(dir, true);
        }

        public void Dispose()
        {
            Server.Dispose();
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
