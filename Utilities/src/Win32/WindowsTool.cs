using System.Diagnostics;

namespace Utilities.Win32
{
    public static class WindowsTool
    {
        /// <summary>
        /// Opens the folder in the file explorer; when select names a file in it, that file is
        /// selected.
        /// </summary>
        public static void OpenInFolder(string folder, string select)
        {
            string arguments = string.IsNullOrEmpty(select) ? "\"" + folder + "\"" : "/select,\"" + System.IO.Path.Combine(folder, select) + "\"";
            Process.Start(new ProcessStartInfo("explorer.exe", arguments) { UseShellExecute = true });
        }
    }
}
