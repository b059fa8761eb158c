namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// One row of the call_log table; from_me is set when the owner placed the call.
    /// </summary>
    public class call_log
    {
        public int? jid_row_id { get; set; }
        public bool? from_me { get; set; }
        public string call_id { get; set; }
        public long? timestamp { get; set; }
        public bool? video_call { get; set; }
        public int? duration { get; set; }
        public int? call_result { get; set; }
        public long? bytes_transferred { get; set; }
    }
}
