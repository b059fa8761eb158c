using System;
using System.Collections.Generic;
using Core.PartitionScan.Enum;

namespace PartitionScan.Utilities
{
    /// <summary>
    /// Tells the kind of the files a scan finds.
    /// </summary>
    public class PartitionTool
    {
        private static readonly PartitionTool _instance = new PartitionTool();

        private static readonly Dictionary<string, FileType> _extensions = new Dictionary<string, FileType>(StringComparer.OrdinalIgnoreCase);

        static PartitionTool()
        {
            Add(FileType.Photo, "jpg", "jpeg", "png", "gif", "bmp", "webp", "heic", "tif", "tiff");
            Add(FileType.Video, "mp4", "3gp", "mkv", "avi", "mov", "webm", "m4v", "wmv", "flv");
            Add(FileType.Audio, "mp3", "ogg", "opus", "m4a", "aac", "amr", "wav", "flac", "wma");
            Add(FileType.Document, "pdf", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "txt", "csv", "rtf", "vcf", "zip", "apk");
        }

        public static PartitionTool Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The kind of a file with that extension (with or without its dot); Other when unknown.
        /// </summary>
        public FileType MatchFileCategory(string extension)
        {
            FileType type;
            return _extensions.TryGetValue((extension ?? "").TrimStart('.'), out type) ? type : FileType.Other;
        }

        private static void Add(FileType type, params string[] extensions)
        {
            foreach (string extension in extensions)
            {
                _extensions[extension] = type;
            }
        }
    }
}
