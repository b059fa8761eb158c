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

        /// <summary>
        /// Copies a file over any file at the target, creating the target's folder; true on success.
        /// </summary>
        public static bool CopyFile(string source, string target)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
                File.Copy(source, target, true);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("CopyFile " + source + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes the bytes to a file, creating its folder.
        /// </summary>
        public static void SaveFile(string path, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// The path of fileName in dir, or "name(1).ext", "name(2).ext", ... when that file exists.
        /// </summary>
        public static string GetAvailableFilePath(string dir, string fileName)
        {
            return GetAvailableFilePath(Path.Combine(dir, fileName));
        }

        public static string GetAvailableFilePath(string fullPath)
        {
            string dir = Path.GetDirectoryName(fullPath);
            string name = Path.GetFileNameWithoutExtension(fullPath);
            string ext = Path.GetExtension(fullPath);
            string path = fullPath;
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(dir, $"{name}({i}){ext}");
            }
            return path;
        }
    }
}
