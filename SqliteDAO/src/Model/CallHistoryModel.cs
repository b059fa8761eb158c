namespace SqliteDAO.Model
{
    public enum CallingFlags
    {
        Incoming,
        Outgoing,
        IncomingMissed,
        RefusedList
    }

    /// <summary>
    /// One call read from an iPhone's call history database.
    /// </summary>
    public class CallHistoryModel
    {
        public string Address { get; set; }
        /// <summary>
        /// Seconds.
        /// </summary>
        public long Duration { get; set; }
        public long Date { get; set; }
        public CallingFlags CallingType { get; set; }
    }
}
