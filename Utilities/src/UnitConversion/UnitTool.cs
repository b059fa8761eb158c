using System;
using System.Globalization;

namespace Utilities.UnitConversion
{
    public static class UnitTool
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// A size in bytes as text in the largest fitting unit, e.g. "1.5 MB".
        /// </summary>
        public static string GetFileSizeString(long bytes, int decimals = 1)
        {
            double size = bytes;
            int unit = 0;
            while (Math.Abs(size) >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return Math.Round(size, decimals).ToString(CultureInfo.InvariantCulture) + " " + Units[unit];
        }
    }
}
