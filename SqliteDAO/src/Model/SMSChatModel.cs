using System.Collections.Generic;

namespace SqliteDAO.Model
{
    /// <summary>
    /// One conversation read from an iPhone's message database (sms.db).
    /// </summary>
    public class SMSChatModel
    {
        public long RowId { get; set; }
        public string ChatIdentifier { get; set; }
        public string ContactName { get; set; }
        /// <summary>
        /// 43 a group chat, 45 a chat with one person.
        /// </summary>
        public int ChatStyle { get; set; }
        public long LastMsgDate { get; set; }
        public List<SMSMsgModel> MsgModelList { get; set; } = new List<SMSMsgModel>();
    }

    public class SMSMsgModel
    {
        public long RowId { get; set; }
        /// <summary>
        /// Time since 2001-01-01, in seconds or nanoseconds.
        /// </summary>
        public long MsgDate { get; set; }
        public string MsgText { get; set; }
        public string Subject { get; set; }
        public int IsFromMe { get; set; }
        public int IsSent { get; set; }
        public bool IsAttachments { get; set; }
        public List<SMSAttachmentModel> AttachmentList { get; set; } = new List<SMSAttachmentModel>();
    }

    public class SMSAttachmentModel
    {
        public long APartId { get; set; }
        public string MimeType { get; set; }
        public string FileName { get; set; }
        public List<AttachDetailModel> AttachDetailList { get; set; } = new List<AttachDetailModel>();
    }

    /// <summary>
    /// Where an attachment's file lies on the iPhone.
    /// </summary>
    public class AttachDetailModel
    {
        public string AttachFilePath { get; set; }
    }
}
