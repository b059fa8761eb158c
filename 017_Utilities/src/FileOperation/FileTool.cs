using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;

namespace Utilities.FileOperation
{
    public static class FileTool
    {
        /// <summary>
        /// Deletes a file; true when it is gone afterwards.
        /// </summary>
        public static bool DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
                return !File.Exists(path);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("DeleteFile " + path + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The MD5 of a file as lower-case hex, or an empty string when it cannot be read.
        /// </summary>
        public static string GetFileMD5(string path)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                using (MD5 md5 = MD5.Create())
                {
                    return Convert.ToHexString(md5.ComputeHash(stream)).ToLowerInvariant();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("GetFileMD5 " + path + ": " + ex.Message);
                return string.Empty;
            }
        }
    }
}
