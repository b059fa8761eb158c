namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the newer message table.
    /// </summary>
    public class message
    {
        public int _id { get; set; }
        public int chat_row_id { get; set; }
        public int from_me { get; set; }
        public string key_id { get; set; }
        public int sender_jid_row_id { get; set; }
        public int? status { get; set; }
        public long? timestamp { get; set; }
        public long? received_timestamp { get; set; }
        public long? receipt_server_timestamp { get; set; }
        public int? message_type { get; set; }
        public string text_data { get; set; }
        public int? recipient_count { get; set; }
        public int? origin { get; set; }
        /// <summary>
        /// Set on rows recovered by the deleted-data analysis; not a column.
        /// </summary>
        public bool IsDeleteData { get; set; }
    }
}
