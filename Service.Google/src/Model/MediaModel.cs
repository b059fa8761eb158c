using Project.Enums.Data;

namespace Service.Google.Model
{
    /// <summary>
    /// A media file of a backup: its local copy, or, for deleted media, the address and key to
    /// fetch and decrypt it later.
    /// </summary>
    public class MediaModel
    {
        public bool IsDeleteData { get; set; }
        public string FileName { get; set; }
        public string DownloadUrl { get; set; }
        public DataCategory FileType { get; set; }
        public string Localpath { get; set; }
        /// <summary>
        /// The media key, Base64.
        /// </summary>
        public string DecryptKey { get; set; }
        /// <summary>
        /// The MIME type the key belongs to, e.g. "image/jpeg".
        /// </summary>
        public string DecryptKeyType { get; set; }
    }
}
