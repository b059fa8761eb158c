using System.IO;

namespace Utilities.Disk
{
    public static class DiskTool
    {
        /// <summary>
        /// Free bytes on the drive holding the path.
        /// </summary>
        public static long GetHardDiskFreeSpace(string path)
        {
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
        }
    }
}
