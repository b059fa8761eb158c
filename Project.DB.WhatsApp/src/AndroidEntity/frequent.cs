namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the frequent table.
    /// </summary>
    public class frequent
    {
        public int jid_row_id { get; set; }
    }
}
