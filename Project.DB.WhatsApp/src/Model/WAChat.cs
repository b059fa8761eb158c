using System;
using System.Collections.Generic;
using Project.DB.WhatsApp.AndroidEntity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// One chat of a WhatsApp backup with its messages, group data and the rows it was read from.
    /// </summary>
    public class WAChat
    {
        public WAChat()
        {
            Messages = new List<WAMessage>();
        }

        public bool IsDeleted { get; set; }
        public string ChatAccount { get; set; }
        public string ChatName { get; set; }
        public bool Archived { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime LastMsgDate { get; set; }
        public List<WAMessage> Messages { get; set; }
        public WAGroupInfo GroupInfo { get; set; }
        public List<WAGroupMember> GroupMembers { get; set; }
        public WAGroupMembersChange GroupMembersChange { get; set; }
        public byte[] ChatIconBytes { get; set; }
        public chat AndroidChat { get; set; }
        public jid AndroidJid { get; set; }
        public List<frequent> AndroidFrequent { get; set; }
        public List<frequents> AndroidFrequents { get; set; }
        public List<group_participants> AndroidGroupParticipants { get; set; }

        /// <summary>
        /// A chat is a group once its group info is known.
        /// </summary>
        public bool IsGroup
        {
            get { return GroupInfo != null; }
        }
    }
}
