using System.IO;
using Utilities.CorrectString;

namespace Utilities.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        public static string Combine(this string path, string name)
        {
            return Path.Combine(path, name);
        }

        /// <summary>
        /// The text as a file name: characters a file name cannot hold are replaced.
        /// </summary>
        public static string GetAvailableFileName(this string name)
        {
            return CorrectStringTool.CorrectFileName(name);
        }

        public static bool IsExistsFile(this string path)
        {
            return File.Exists(path);
        }
    }
}
