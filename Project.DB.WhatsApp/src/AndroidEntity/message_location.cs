namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the message_location table.
    /// </summary>
    public class message_location
    {
        public int message_row_id { get; set; }
        public double? latitude { get; set; }
        public double? longitude { get; set; }
    }
}
