namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the message_poll_option table: one option of a poll.
    /// </summary>
    public class message_poll_option
    {
        public int _id { get; set; }
        public int message_row_id { get; set; }
        public string option_name { get; set; }
        public int? vote_total { get; set; }
        /// <summary>
        /// Set on rows recovered by the deleted-data analysis; not a column.
        /// </summary>
        public bool IsDeleteData { get; set; }
    }
}
