using System.Collections.Generic;

namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// One SMS conversation read from an Android phone's message database.
    /// </summary>
    public class SMSChatDALModel
    {
        public string Address { get; set; }
        /// <summary>
        /// The conversation's snippet (its last message).
        /// </summary>
        public string SmsText { get; set; }
        public long PartMId { get; set; }
        public List<SMSDALModel> MessageList { get; set; } = new List<SMSDALModel>();
    }

    public class SMSDALModel
    {
        public string SmsText { get; set; }
        public long Date { get; set; }
        /// <summary>
        /// Android's message type: 1 inbox, 2 sent, 3 draft, 4 outbox, 5 failed, 6 queued.
        /// </summary>
        public int SmsType { get; set; }
    }
}
