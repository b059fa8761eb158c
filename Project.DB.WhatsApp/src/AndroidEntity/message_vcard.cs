namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the message_vcard table: one contact card of a message.
    /// </summary>
    public class message_vcard
    {
        public int _id { get; set; }
        public int message_row_id { get; set; }
        public string vcard { get; set; }
        /// <summary>
        /// Set on rows recovered by the deleted-data analysis; not a column.
        /// </summary>
        public bool IsDeleteData { get; set; }
    }
}
