using System;
using System.Diagnostics;
using System.IO;

namespace Utilities.FileOperation
{
    public static class DirectoryTool
    {
        /// <summary>
        /// Deletes a folder with everything in it; errors are logged and ignored.
        /// </summary>
        public static bool DeleteFolder(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                return !Directory.Exists(path);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("DeleteFolder " + path + ": " + ex.Message);
                return false;
            }
        }
    }
}
