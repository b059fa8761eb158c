// Stand-in for the iPhone library: the iPhones on the computer, each a folder named by its serial
// under IPHONES_DIR (or "iphones" beside the program), whose files are the phone's files; beside them
// the file "name" holds its name and "apps" its installed apps, one bundle id a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Service.Apple
{
    public class AppleDeviceManager
    {
        private static readonly AppleDeviceManager _instance = new AppleDeviceManager();
        private readonly Dictionary<string, AppleDevice> _devices = new Dictionary<string, AppleDevice>();

        public static AppleDeviceManager Instance
        {
            get { return _instance; }
        }

        private static string Root
        {
            get { return Environment.GetEnvironmentVariable("IPHONES_DIR") ?? Path.Combine(AppContext.BaseDirectory, "iphones"); }
        }

        /// <summary>
        /// The iPhones connected.
        /// </summary>
        public List<AppleDevice> GetAllDevices()
        {
            return Directory.Exists(Root) ? Directory.GetDirectories(Root).Select(d => GetAppleDevice(Path.GetFileName(d))).ToList() : new List<AppleDevice>();
        }

        /// <summary>
        /// The iPhone of that serial, or null when none is connected.
        /// </summary>
        public AppleDevice GetAppleDevice(string serial)
        {
            string folder = Path.Combine(Root, serial ?? "");
            if (string.IsNullOrEmpty(serial) || !Directory.Exists(folder))
            {
                return null;
            }
            lock (_devices)
            {
                if (!_devices.TryGetValue(folder, out AppleDevice device))
                {
                    device = new AppleDevice(folder);
                    _devices[folder] = device;
                }
                return device;
            }
        }
    }

    public class AppleDevice
    {
        private readonly string _folder;

        public AppleDevice(string folder)
        {
            _folder = folder;
        }

        public string SerialNumber
        {
            get { return Path.GetFileName(_folder); }
        }

        /// <summary>
        /// The phone's name: the file "name" in its folder, else its serial.
        /// </summary>
        public string DeviceName
        {
            get
            {
                string path = Path.Combine(_folder, "name");
                return File.Exists(path) ? File.ReadAllText(path).Trim() : SerialNumber;
            }
        }

        /// <summary>
        /// Whether the app with that bundle id is installed: it is a line of the file "apps" in its folder.
        /// </summary>
        public bool IsAppInstalled(string bundleId)
        {
            string path = Path.Combine(_folder, "apps");
            return File.Exists(path) && File.ReadAllLines(path).Any(l => l.Trim() == bundleId);
        }

        /// <summary>
        /// Percent (0-100) of the file being copied.
        /// </summary>
        public event Action<double> ECopySignleFileProgress;

        /// <summary>
        /// Copies a file of the phone to the computer; nothing is written when the phone has no such file.
        /// </summary>
        public void ExportFile(string phonePath, string localTarget)
        {
            string source = Path.Combine(_folder, (phonePath ?? "").TrimStart('/', '\\'));
            if (string.IsNullOrEmpty(phonePath) || !File.Exists(source))
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localTarget)));
            using (FileStream input = File.OpenRead(source))
            using (FileStream output = File.Create(localTarget))
            {
                byte[] buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    done += read;
                    ECopySignleFileProgress?.Invoke(input.Length == 0 ? 100 : done * 100.0 / input.Length);
                }
            }
        }

        /// <summary>
        /// Copies a book; an .epub book is a folder on the phone and is copied as one zip file.
        /// </summary>
        public void ExportBook(string phonePath, string localTarget, long size)
        {
            string source = Path.Combine(_folder, (phonePath ?? "").TrimStart('/', '\\'));
            if (Directory.Exists(source))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localTarget)));
                System.IO.Compression.ZipFile.CreateFromDirectory(source, localTarget);
                ECopySignleFileProgress?.Invoke(100);
                return;
            }
            ExportFile(phonePath, localTarget);
        }

        /// <summary>
        /// Whether the phone's backups are encrypted: the file "backup_encrypted" in its folder says "true".
        /// </summary>
        public bool GetDeviceBackUpEncryption()
        {
            string path = Path.Combine(_folder, "backup_encrypted");
            return File.Exists(path) && File.ReadAllText(path).Trim() == "true";
        }
    }
}
