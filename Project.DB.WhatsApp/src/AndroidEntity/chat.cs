namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the chat table: a conversation and the jid row it belongs to.
    /// </summary>
    public class chat
    {
        public int _id { get; set; }
        public int? jid_row_id { get; set; }
        public string subject { get; set; }
        public int? archived { get; set; }
        public long? created_timestamp { get; set; }
        public long? sort_timestamp { get; set; }
        /// <summary>
        /// Set on rows recovered by the deleted-data analysis; not a column.
        /// </summary>
        public bool IsDeleteData { get; set; }
    }
}
