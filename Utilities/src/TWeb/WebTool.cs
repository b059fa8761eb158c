using System.Diagnostics;

namespace Utilities.TWeb
{
    public static class WebTool
    {
        /// <summary>
        /// Opens url in the default browser.
        /// </summary>
        public static void OpenWebPage(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
