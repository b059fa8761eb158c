using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Model;

namespace Project.DB.WhatsApp
{
    /// <summary>
    /// The message database of an Android WhatsApp backup (newer and older schema). Each Get
    /// reads one table; a table the schema lacks gives an empty list.
    /// </summary>
    public class AndroidWhatsApp2022Db : SQLiteTableReader
    {
        public AndroidWhatsApp2022Db(string dbPath) : base(dbPath)
        {
        }

        public List<chat> GetChats() => GetTable<chat>("_id");

        public List<jid> GetJids() => GetTable<jid>("_id");

        public List<message> GetMessage() => GetTable<message>("_id");

        public List<messages> GetMessages() => GetTable<messages>("_id");

        public List<message_link> GetMessage_Links() => GetTable<message_link>();

        public List<message_text> GetMessage_Texts() => GetTable<message_text>();

        public List<message_thumbnail> GetMessage_Thumbnails() => GetTable<message_thumbnail>();

        public List<message_media> GetMessage_Medias() => GetTable<message_media>();

        public List<message_location> GetMessage_Locations() => GetTable<message_location>();

        public List<message_vcard> GetMessage_Vcards() => GetTable<message_vcard>();

        public List<message_poll_option> GetMessagePollOptions() => GetTable<message_poll_option>();

        public List<frequent> GetFrequent() => GetTable<frequent>();

        public List<frequents> GetFrequents() => GetTable<frequents>();

        public List<group_participants> GetGroup_Participants() => GetTable<group_participants>();

        public List<receipts> GetReceipts() => GetTable<receipts>();

        public List<group_participant_user> GetGroup_Participant_Users(int groupJidRowId)
        {
            return Query<group_participant_user>(nameof(group_participant_user), "SELECT * FROM group_participant_user WHERE group_jid_row_id = @group_jid_row_id",
                new SQLiteParameter("@group_jid_row_id", groupJidRowId));
        }

        /// <summary>
        /// The call log; calls whose jid row is unknown are left out. from_me marks a call the
        /// owner placed, so it is not incoming.
        /// </summary>
        public List<WACall> GetCalls()
        {
            var jids = GetJids().ToDictionary(j => j._id);
            var calls = new List<WACall>();
            foreach (var item in GetTable<call_log>())
            {
                if (!item.jid_row_id.HasValue || !jids.TryGetValue(item.jid_row_id.Value, out var dbJid))
                {
                    continue;
                }
                calls.Add(new WACall()
                {
                    BytesReceived = item.bytes_transferred.GetValueOrDefault(),
                    CallDate = item.timestamp.GetValueOrDefault(),
                    Duration = item.duration.GetValueOrDefault(),
                    CallResult = item.call_result.GetValueOrDefault(),
                    IsVideo = item.video_call.GetValueOrDefault(),
                    IsIncoming = !item.from_me.GetValueOrDefault(),
                    JidString = dbJid.raw_string,
                    PhoneNumber = dbJid.user,
                    call_id = item.call_id,
                    AndroidData = item,
                });
            }
            return calls;
        }
    }
}
