using Project.DB.WhatsApp.AndroidEntity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// One call of the call log. CallDate is in epoch milliseconds, Duration in seconds.
    /// </summary>
    public class WACall
    {
        public string call_id { get; set; }
        public string JidString { get; set; }
        public string PhoneNumber { get; set; }
        public double CallDate { get; set; }
        public double Duration { get; set; }
        public double BytesReceived { get; set; }
        public int CallResult { get; set; }
        public bool IsVideo { get; set; }
        public bool IsIncoming { get; set; }
        public call_log AndroidData { get; set; }
    }
}
