namespace Utilities.UnitConversion
{
    public static class UnitTool
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// A byte count in the largest unit that keeps it at 1 or more, with the given number of
        /// decimals, e.g. 1572864 with 2 gives "1.50 MB".
        /// </summary>
        public static string GetFileSizeString(long bytes, int decimals)
        {
            double size = bytes;
            int unit = 0;
            while (size >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return size.ToString("F" + decimals) + " " + Units[unit];
        }
    }
}
