namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the message_media table: the file of a media message.
    /// </summary>
    public class message_media
    {
        public int message_row_id { get; set; }
        public string message_url { get; set; }
        public string mime_type { get; set; }
        public string file_path { get; set; }
        public long? file_size { get; set; }
        public string media_name { get; set; }
        public string file_hash { get; set; }
        public int? media_duration { get; set; }
        public int? width { get; set; }
        public int? height { get; set; }
        public byte[] media_key { get; set; }
        public string direct_path { get; set; }
        public string media_caption { get; set; }
        public string media_job_uuid { get; set; }
        /// <summary>
        /// Set on rows recovered by the deleted-data analysis; not a column.
        /// </summary>
        public bool IsDeleteData { get; set; }
    }
}
