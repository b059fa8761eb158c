using System;
using System.IO;
using System.Linq;

namespace Program.Tests
{
    /// <summary>
    /// Puts the adb.exe stand-in beside the program, with its folder of phones beside it (which
    /// wins over the PHONES_DIR that other tests set).
    /// </summary>
    internal sealed class AdbPhones : IDisposable
    {
        private readonly string _folder = Path.Combine(AppContext.BaseDirectory, "phones");

        public AdbPhones()
        {
            string stub = Path.Combine("stubs", "adb", "adb.exe");
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, stub)))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            File.Copy(Path.Combine(root, stub), Path.Combine(AppContext.BaseDirectory, "adb.exe"), true);
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
            Directory.CreateDirectory(_folder);
        }

        /// <summary>
        /// A phone in the given adb state; props are "name=value" lines.
        /// </summary>
        public void Add(string serial, string state, params string[] props)
        {
            string phone = Directory.CreateDirectory(Path.Combine(_folder, serial)).FullName;
            File.WriteAllText(Path.Combine(phone, "state"), state);
            if (props.Any())
            {
                File.WriteAllLines(Path.Combine(phone, "props"), props);
            }
        }

        public void Write(string serial, string file, string text)
        {
            File.WriteAllText(Path.Combine(_folder, serial, file), text);
        }

        public void Remove(string serial)
        {
            Directory.Delete(Path.Combine(_folder, serial), true);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }
    }
}
