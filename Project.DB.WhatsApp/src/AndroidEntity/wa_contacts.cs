namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the wa_contacts table of the contacts database.
    /// </summary>
    public class wa_contacts
    {
        public string jid { get; set; }
        public string display_name { get; set; }
    }
}
