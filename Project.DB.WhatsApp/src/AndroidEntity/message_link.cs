namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the message_link table: marks a message that carries a link.
    /// </summary>
    public class message_link
    {
        public int _id { get; set; }
        public int message_row_id { get; set; }
        /// <summary>
        /// Set on rows recovered by the deleted-data analysis; not a column.
        /// </summary>
        public bool IsDeleteData { get; set; }
    }
}
