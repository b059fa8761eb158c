using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Project.DB.WhatsApp.Model;

namespace Service.Export.Model.SocailModel
{
    public enum MsgTypeEnum
    {
        Text,
        Link,
        System,
        Location,
        RealTimeLocation,
        LiveLocationStart,
        Contact,
        Contacts,
        Contact_newer,
        Call,
        CallType_IN,
        CallType_OUT,
        Vote,
        CircleVideo,
        PTV,
        Gif,
        GifRemark,
        Image,
        ImageRemark,
        Sticker,
        Animated_SticJer,
        Video,
        VideoRemark,
        Audio,
        Voice,
        File,
        Document,
        Link_DeviceMatch,
        UNKNOW
    }

    /// <summary>
    /// The chats of one app (messages, WhatsApp, ...) as the program shows and exports them.
    /// </summary>
    public class SocialDetailModel
    {
        public List<SocialChatModel> ChatCollection { get; set; } = new List<SocialChatModel>();
        public List<SocialCallGroupModel> CallCollection { get; set; } = new List<SocialCallGroupModel>();
    }

    public class SocialChatModel
    {
        public string ChatTitle { get; set; }
        public string Account { get; set; }
        public bool IsGroup { get; set; }
        public string Snippet { get; set; }
        public byte[] IconBytes { get; set; }
        public bool IsDeletedData { get; set; }
        /// <summary>
        /// The time of the chat's last message, as shown.
        /// </summary>
        public string DateTimeStr { get; set; }
        public List<SocialMsgModel> MsgList { get; set; } = new List<SocialMsgModel>();
        /// <summary>
        /// The chat it was made from, e.g. a WAChat.
        /// </summary>
        public object OriginalData { get; set; }
    }

    public class SocialMsgModel
    {
        /// <summary>
        /// Chosen for export.
        /// </summary>
        public bool? IsChecked { get; set; }
        public DateTime MsgDatetime { get; set; }
        public long MsgSendDate { get; set; }
        public string MsgDateStr { get; set; }
        public string MsgText { get; set; }
        /// <summary>
        /// Sent by the phone's owner.
        /// </summary>
        public bool IsSend { get; set; }
        public bool IsShowDate { get; set; }
        public MsgTypeEnum MsgType { get; set; }
        /// <summary>
        /// Deleted on the phone, found again in the backup.
        /// </summary>
        public bool IsDeletedData { get; set; }
        /// <summary>
        /// The delivery state the app keeps for the message.
        /// </summary>
        public int MsgStatus { get; set; }
        /// <summary>
        /// Seconds of a voice or video message.
        /// </summary>
        public int Duration { get; set; }
        /// <summary>
        /// The sender's name in a group chat.
        /// </summary>
        public string FromAccountName { get; set; }
        public byte[] MsgThumbnailBytes { get; set; }
        /// <summary>
        /// The picture of a contact card.
        /// </summary>
        public byte[] IconBytes { get; set; }
        /// <summary>
        /// The parts of a message of several parts (an MMS); null for a plain one.
        /// </summary>
        public List<SocialMsgModel> MesChild { get; set; }
        public DownloadModel DownloadedAttachment { get; set; }
        public string AttachThumbUri { get; set; }
        public string AttachFileName { get; set; }
        /// <summary>
        /// The attachment's local path.
        /// </summary>
        public string AttachUri { get; set; }
        public WALink Link { get; set; }
        public WAMedia Media { get; set; }
        public ObservableCollection<VoteData> VoteAndroidDatas { get; set; } = new ObservableCollection<VoteData>();
        /// <summary>
        /// The message it was made from, e.g. a WAMessage.
        /// </summary>
        public object OriginalData { get; set; }
    }

    /// <summary>
    /// The calls with one contact.
    /// </summary>
    public class SocialCallGroupModel
    {
        public string CallTitle { get; set; }
        public List<SocialCallModel> CallList { get; set; } = new List<SocialCallModel>();
    }

    public class SocialCallModel
    {
        /// <summary>
        /// CallType_IN or CallType_OUT.
        /// </summary>
        public MsgTypeEnum CallType { get; set; }
        public string PhoneNumber { get; set; }
        public string DatetimeStr { get; set; }
        /// <summary>
        /// Seconds.
        /// </summary>
        public double Duration { get; set; }
        /// <summary>
        /// The call it was made from, e.g. a WACall.
        /// </summary>
        public object OriginalData { get; set; }
    }

    /// <summary>
    /// One option of a poll and its votes.
    /// </summary>
    public class VoteData
    {
        public string OptionName { get; set; }
        public string VoteCount { get; set; }
    }
}
