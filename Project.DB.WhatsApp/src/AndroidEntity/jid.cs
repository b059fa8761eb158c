namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the jid table: an account (user@server) known to the database.
    /// </summary>
    public class jid
    {
        public int _id { get; set; }
        public string user { get; set; }
        public string raw_string { get; set; }
    }
}
