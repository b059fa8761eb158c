using System.Collections.Generic;
using Project.Enums.Data;

namespace Service.Export.ExportService
{
    /// <summary>
    /// One file (or an album of files, in Child) to send to a phone.
    /// </summary>
    public class UploadFileModel
    {
        public DataCategory Category { get; set; }
        /// <summary>
        /// The item the file came from, recorded with the transfer result.
        /// </summary>
        public object Data { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Where the file is fetched from: a path on the source phone's helper app, or on the iPhone.
        /// </summary>
        public string DownloadUrl { get; set; }
        /// <summary>
        /// Other places to fetch the file from when DownloadUrl gives nothing.
        /// </summary>
        public List<string> DownloadUrls { get; set; } = new List<string>();
        public string PhonePath { get; set; }
        public long FileSize { get; set; }
        public bool IsAlbum { get; set; }
        public string AlbumName { get; set; }
        public List<UploadFileModel> Child { get; set; } = new List<UploadFileModel>();
        /// <summary>
        /// The path the file gets on the target phone.
        /// </summary>
        public string UploadSavePath { get; set; }
        /// <summary>
        /// The file's path on this computer.
        /// </summary>
        public string SavePath { get; set; }
    }
}
