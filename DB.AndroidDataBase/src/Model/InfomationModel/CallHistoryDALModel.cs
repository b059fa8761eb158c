namespace DB.AndroidDataBase.Model.InfomationModel
{
    public enum CallingFlags
    {
        Incoming,
        Outgoing,
        IncomingMissed,
        Rejected,
        RefusedList
    }

    /// <summary>
    /// One call read from an Android phone's call log.
    /// </summary>
    public class CallHistoryDALModel
    {
        public string Address { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Seconds.
        /// </summary>
        public long Duration { get; set; }
        public long Date { get; set; }
        public CallingFlags CallingType { get; set; }
    }
}
