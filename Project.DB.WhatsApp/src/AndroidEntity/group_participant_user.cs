namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the group_participant_user table; rank 2 is an admin.
    /// </summary>
    public class group_participant_user
    {
        public int user_jid_row_id { get; set; }
        public int rank { get; set; }
    }
}
