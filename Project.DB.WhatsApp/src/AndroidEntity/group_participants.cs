namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the older group_participants table.
    /// </summary>
    public class group_participants
    {
        public string gjid { get; set; }
    }
}
