using System;
using System.IO;

namespace Utilities.AppTool
{
    /// <summary>
    /// The program's writable folders, created on first use.
    /// </summary>
    public static class ApplicationTool
    {
        private const string ApplicationFolderName = "Program";

        public static string GetAPPDATAPath()
        {
            return CreateFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), ApplicationFolderName));
        }

        public static string GetApplicationCachePath()
        {
            return CreateFolder(Path.Combine(GetAPPDATAPath(), "Cache"));
        }

        public static string GetFirmwarePath()
        {
            return CreateFolder(Path.Combine(GetAPPDATAPath(), "Firmware"));
        }

        private static string CreateFolder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
