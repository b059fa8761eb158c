using System;
using System.Collections.Generic;
using Project.Enums.Data;
using Service.Export.Enums;
using Service.Export.Model.SocailModel;

namespace Service.Export.Model
{
    /// <summary>
    /// Chats converted for the PC.
    /// </summary>
    public class EMessageModel
    {
        public SocialDetailModel SocialData { get; set; }
    }

    /// <summary>
    /// The calls of one contact, converted for the PC.
    /// </summary>
    public class ECallLogModel
    {
        public string Name { get; set; }
        public List<ECallHistory> Records { get; set; } = new List<ECallHistory>();
    }

    public class ECallHistory
    {
        public string PhoneNumber { get; set; }
        public DateTime CreateDateTime { get; set; }
        /// <summary>
        /// Seconds.
        /// </summary>
        public uint Duration { get; set; }
        public ECallLogType Type { get; set; }
    }

    /// <summary>
    /// A file still to fetch (a chat attachment) and where it goes.
    /// </summary>
    public class DownloadModel
    {
        public DataCategory Category { get; set; }
        public string DownloadUrl { get; set; }
        public string FileName { get; set; }
        public object Data { get; set; }
        public string SavePath { get; set; }
    }
}
