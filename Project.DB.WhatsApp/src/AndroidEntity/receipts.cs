namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the older receipts table.
    /// </summary>
    public class receipts
    {
        public string key_id { get; set; }
        public string remote_resource { get; set; }
    }
}
