using System.IO;
using System.Linq;

namespace Utilities.CorrectString
{
    /// <summary>
    /// File names taken from phone data, made safe: these never throw on a null or bad name.
    /// </summary>
    public static class CorrectStringTool
    {
        /// <summary>
        /// The name with the characters a Windows file name cannot hold replaced by "_".
        /// </summary>
        public static string CorrectFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            return new string(name.Select(c => invalid.Contains(c) || c < ' ' ? '_' : c).ToArray()).Trim();
        }

        /// <summary>
        /// A file name for an export made from a chat title.
        /// </summary>
        public static string GetAttFileName(string title)
        {
            string name = CorrectFileName(title);
            return string.IsNullOrEmpty(name) ? "Chat" : name;
        }

        /// <summary>
        /// The file name part of a path, corrected; null when there is none.
        /// </summary>
        public static string TryGetFileName(string path)
        {
            return string.IsNullOrEmpty(path) ? null : CorrectFileName(Path.GetFileName(path.Replace('\\', '/')));
        }

        public static string TryGetFileNameWithoutExtension(string path)
        {
            return string.IsNullOrEmpty(path) ? null : Path.GetFileNameWithoutExtension(TryGetFileName(path));
        }

        /// <summary>
        /// The extension with its dot, or "" when there is none.
        /// </summary>
        public static string TryGetExtension(string path)
        {
            return string.IsNullOrEmpty(path) ? "" : Path.GetExtension(TryGetFileName(path)) ?? "";
        }
    }
}
