using System;
using System.IO;
using System.Security.Cryptography;
using Project.DB.WhatsApp.AndroidEntity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// The media, location or contact card of a message.
    /// </summary>
    public class WAMedia
    {
        public bool IsDeleted { get; set; }
        public int MediaType { get; set; }
        public string MediaName { get; set; }
        public string MediaCaption { get; set; }
        public string AuthorName { get; set; }
        public long FileSize { get; set; }
        public int MediaDuration { get; set; }
        public string MediaHash { get; set; }
        public string MediaLocalPath { get; set; }
        public int MediaOrigin { get; set; }
        public string MediaUrl { get; set; }
        public DateTime MediaUrlDate { get; set; }
        public string MimeType { get; set; }
        public string DirectPath { get; set; }
        public byte[] MediaKey { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string VCardName { get; set; }
        public string VCardString { get; set; }
        public message_media AndroidData { get; set; }

        /// <summary>
        /// Completes the file facts the database row left empty from the local file when it
        /// exists: name, size and hash (Base64 SHA-256, as WhatsApp stores file_hash).
        /// </summary>
        public void CreateManifest()
        {
            FileInfo file = string.IsNullOrEmpty(MediaLocalPath) ? null : new FileInfo(MediaLocalPath);
            if (file == null || !file.Exists)
            {
                return;
            }
            if (string.IsNullOrEmpty(MediaName))
            {
                MediaName = file.Name;
            }
            if (FileSize == 0)
            {
                FileSize = file.Length;
            }
            if (string.IsNullOrEmpty(MediaHash))
            {
                using (FileStream stream = file.OpenRead())
                {
                    MediaHash = Convert.ToBase64String(SHA256.HashData(stream));
                }
            }
        }
    }
}
