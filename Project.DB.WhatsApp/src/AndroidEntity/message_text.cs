namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the message_text table: a link's page title and description.
    /// </summary>
    public class message_text
    {
        public int message_row_id { get; set; }
        public string description { get; set; }
        public string page_title { get; set; }
    }
}
