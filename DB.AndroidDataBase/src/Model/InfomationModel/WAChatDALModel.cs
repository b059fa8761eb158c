using System.Collections.Generic;

namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// One WhatsApp chat read from the phone's WhatsApp database.
    /// </summary>
    public class WAChatDALModel
    {
        public string ContactNames { get; set; }
        public string LastMsgText { get; set; }
        public List<WAMsgDALModel> MsgModelList { get; set; } = new List<WAMsgDALModel>();
    }

    public class WAMsgDALModel
    {
        public long MsgDate { get; set; }
        public string MsgText { get; set; }
        /// <summary>
        /// WhatsApp's media type: 0 text, 1 image, 2 audio, 3 video, 4 contact, 5 location, ...
        /// </summary>
        public int MsgType { get; set; }
        public int IsFromMe { get; set; }
        public int MessageType { get; set; }
    }

    /// <summary>
    /// One LINE chat read from the phone's LINE database.
    /// </summary>
    public class LineChatDALModel
    {
        public string ContactNames { get; set; }
        public string LastMsgText { get; set; }
        public List<LineMsgDALModel> MsgModelList { get; set; } = new List<LineMsgDALModel>();
    }

    public class LineMsgDALModel
    {
        /// <summary>
        /// The time, already formatted for display.
        /// </summary>
        public string MsgDate { get; set; }
        public string MsgText { get; set; }
        /// <summary>
        /// 0 text, 1 or 7 image, 3 audio, others files.
        /// </summary>
        public int MsgType { get; set; }
    }
}
