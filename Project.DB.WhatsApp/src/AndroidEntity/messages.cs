namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the older messages table.
    /// </summary>
    public class messages
    {
        public int _id { get; set; }
        public string key_remote_jid { get; set; }
        public bool key_from_me { get; set; }
        public string key_id { get; set; }
        public int? status { get; set; }
        public string data { get; set; }
        public long? timestamp { get; set; }
        public string media_url { get; set; }
        public int media_wa_type { get; set; }
        public string media_name { get; set; }
        public string media_caption { get; set; }
        public double? latitude { get; set; }
        public double? longitude { get; set; }
        public byte[] thumb_image { get; set; }
        public string remote_resource { get; set; }
        public long? received_timestamp { get; set; }
        public long? receipt_server_timestamp { get; set; }
        public int? recipient_count { get; set; }
        public int origin { get; set; }
        /// <summary>
        /// Set on rows recovered by the deleted-data analysis; not a column.
        /// </summary>
        public bool IsDeleteData { get; set; }
    }
}
