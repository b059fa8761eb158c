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

        /// <summary>
        /// The path as a folder, or "path(1)", "path(2)", ... when a file of that name is in the
        /// way; create makes the folder.
        /// </summary>
        public static string GetAvailablePath(string path, bool create)
        {
            string result = path;
            for (int i = 1; File.Exists(result); i++)
            {
                result = $"{path}({i})";
            }
            if (create)
            {
                Directory.CreateDirectory(result);
            }
            return result;
        }
    }
}
