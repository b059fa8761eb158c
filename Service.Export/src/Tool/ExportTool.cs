/*
 * Holds the serializable shape of one exported chat message and a lazily created singleton that
 * resolves the export folder. ChatModel exposes only its DataMember members to a DataContract
 * serializer, turning the enum and time fields into strings when read. GetExportPath reads the
 * configured export root, optionally appends a subfolder and checks free space.
 */
using Project.Enums;
using Project.Enums.SocialApp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Utilities.Config;
using Utilities.Disk;
using Utilities.Extensions;
using Utilities.FileOperation;

namespace Service.Export.Tool
{
    [DataContract]
    public class ChatModel
    {
        [NonSerialized]
        public ChatType ChatType;
        [DataMember(Name = "type")]
        public String ChatTypeString { get { return ChatType.ToString(); } set { } }
        [NonSerialized]
        public DateTime? ChatTime;
        [DataMember(Name = "time")]
        public String ChatTimeString
        {
            get
            {
                // Formats ChatTime once and caches the text; later changes to ChatTime are not
                // reflected, while a null ChatTime leaves the cache empty so formatting is retried
                // on the next read.
                if (String.IsNullOrEmpty(_chatTimeString))
                {
                    _chatTimeString = ChatTime?.ToString("HH:mm:ss yyyy/MM/dd");
                }
                return _chatTimeString;
            }
            set
            {
                _chatTimeString = value;
            }
        }
        [DataMember(Name = "thumbnail")]
        [Description("缩略图路径")]
        public String ThumbnailPath;
        [NonSerialized]
        public AttachmentType AttachmentType;
        [DataMember(Name = "mimetype")]
        [Description("附件类型")]
        internal String AttachmentTypeString
        {
            get
            {
                if (String.IsNullOrEmpty(_attachmentTypeString))
                {
                    _attachmentTypeString = AttachmentType.ToString();
                }
                return _attachmentTypeString;
            }
            set
            {
                _attachmentTypeString = value;
            }
        }

        [NonSerialized]
        public String _attachmentRealPath;
        [NonSerialized]
        public String _attachmentFileName;
        [DataMember(Name = "path")]
        [Description("附件在本地的路径")]
        internal String AttachmentPath;

        [DataMember(Name = "text")]
        [Description("聊天内容")]
        public String ChatMessage;

        private String _chatTimeString;

        private String _attachmentTypeString;

        [NonSerialized]
        [Description("同一个聊天中的附件")]
        public List<ChatModel> SameChatList = new List<ChatModel>();

    }

    public class ExportTool
    {
        #region Fields.

        private static ExportTool _exportTool;
        private static readonly Object _lockInit = new Object();

        #endregion

        #region Public properties.

        public static ExportTool Instance
        {
            get
            {
                // Every read takes the lock, so only one instance is created even when first
                // accessed concurrently.
                lock (_lockInit)
                {
                    if (_exportTool == null)
                    {
                        _exportTool = new ExportTool();
                    }

                    return _exportTool;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns "-100" instead of a path when needSize is positive and exceeds the free space at
        /// the target; zero or the default -1 skip the check.
        /// </summary>
        public String GetExportPath(String folderName = "", long needSize = -1)
        {
            var path = ConfigTool.Instance.GetValueOfSecondNode<String>(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.CommonSetting_ExportLocationFolder);
            if (!String.IsNullOrEmpty(folderName))
            {
                path = path.Combine(folderName);
            }
            if (needSize > 0)
            {
                var space = DiskTool.GetHardDiskFreeSpace(path);
                if (needSize > space) //Sufficient disk space is not available.
                {
                    return "-100";
                }
            }
            path = DirectoryTool.GetAvailablePath(path, true);

            return path;
        }
    }
}
