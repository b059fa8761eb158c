namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the message_thumbnail table.
    /// </summary>
    public class message_thumbnail
    {
        public int message_row_id { get; set; }
        public byte[] thumbnail { get; set; }
    }
}
