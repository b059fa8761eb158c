namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the older frequents table.
    /// </summary>
    public class frequents
    {
        public string jid { get; set; }
    }
}
