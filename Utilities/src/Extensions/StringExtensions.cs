using System;
using System.IO;
using Utilities.CorrectString;

namespace Utilities.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// string.Format with the text as the format.
        /// </summary>
        public static string Format(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static bool EqualsIgnoreCase(this string text, string other)
        {
            return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
        }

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
