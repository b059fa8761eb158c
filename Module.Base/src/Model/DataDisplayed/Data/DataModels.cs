using Project.Enums.Data;
using Service.Export.Model.SocailModel;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Module.Base.Model.DataDisplayed.Data
{
    /// <summary>
    /// A chat, or a message of a chat.
    /// </summary>
    public class DataChat : DataItemBase
    {
        public DataChat(DataCategory category)
        {
            ItemType = category;
        }

        public string ChatTimeString { get; set; }

        public string Title { get; set; }

        public ImageSource ThumbnailImage { get; set; }

        public string Descrition { get; set; }

        public bool IsOneself { get; set; }

        public string MsgTime { get; set; }

        public string FromAccountName { get; set; }

        public bool IsAttachment { get; set; }

        public string Location { get; set; }

        public ImageSource Img { get; set; }

        public ShowInfoModel ShowInfo { get; set; }

        public string FileExtensions { get; set; }

        public string FileName { get; set; }

        public string AttacmentUrl { get; set; }

        public string MsgText { get; set; }

        public MsgTypeEnum MsgType { get; set; }

        public int MsgStatus { get; set; }

        /// <summary>
        /// Seconds of a voice or video message.
        /// </summary>
        public int Duration { get; set; }

        public ObservableCollection<VoteData> VoteDatas { get; set; }

        /// <summary>
        /// The colour of the sender's name in a group chat.
        /// </summary>
        public Brush AccountColor { get; set; }
    }

    /// <summary>
    /// The preview of a link in a message.
    /// </summary>
    public class ShowInfoModel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string URL { get; set; }

        public string Domain { get; set; }

        public string FileSize { get; set; }

        public string Extension { get; set; }
    }

    /// <summary>
    /// A file (document, photo, video or music) with its thumbnail.
    /// </summary>
    public abstract class DataFileBase : DataItemBase
    {
        public string FileName { get; set; }

        public bool IsShowFileName { get; set; }

        public ImageSource ThumbnailImage { get; set; }

        public string ThumbnailUrl { get; set; }
    }

    public class DataDocument : DataFileBase
    {
        public DataDocument()
        {
            ItemType = DataCategory.Document;
        }
    }

    public class DataPhoto : DataFileBase
    {
        public DataPhoto()
        {
            ItemType = DataCategory.Photo;
        }
    }

    public class DataVideo : DataFileBase
    {
        public DataVideo()
        {
            ItemType = DataCategory.Video;
        }
    }

    public class DataMusic : DataFileBase
    {
        public DataMusic()
        {
            ItemType = DataCategory.Music;
        }
    }

    /// <summary>
    /// A call, or the group of calls of a number.
    /// </summary>
    public class DataCallLog : DataItemBase
    {
        public DataCallLog()
        {
            ItemType = DataCategory.Call;
        }

        public DataCallLog(MsgTypeEnum callType) : this()
        {
            CallType = callType;
        }

        /// <summary>
        /// CallType_IN or CallType_OUT.
        /// </summary>
        public MsgTypeEnum CallType { get; set; }

        public string PhoneNumber { get; set; }

        public string DateTimeString { get; set; }

        public uint Duration { get; set; }
    }
}
