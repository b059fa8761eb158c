using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using calriVio.Service.WhatsApp.Merge;
using Project.DB.WhatsApp.Model;
using SixLabors.ImageSharp;
using Xunit;
using B = Program.Tests.WhatsAppTestBackup;

namespace Program.Tests
{
    public class WhatsAppMergeTests
    {
        const string Card = "BEGIN:VCARD\nVERSION:3.0\nFN:{0}\nTEL:+15550000003\nEND:VCARD";

        [Fact]
        public void GetWAChatsBuildsChatsWithMessagesMediaAndGroups()
        {
            using (var backup = new B().NewSchema())
            {
                backup.Account();
                backup.Contacts((B.Alice, "Alice"), (B.Bob, "Bob"));
                backup.Avatar(B.Alice, 300, 150);
                string image = backup.File(Path.Combine("WhatsApp", "Media", "WhatsApp Images", "IMG-1.jpg"), new byte[] { 1, 2 });
                backup.Row("jid", new { _id = 6, user = "status", server = "broadcast", raw_string = "status@broadcast" });
                backup.Row("chat", new { _id = 1, jid_row_id = 2, created_timestamp = B.Time(0) });
                backup.Row("chat", new { _id = 2, jid_row_id = 5, subject = "Team", created_timestamp = B.Time(0) });
                backup.Row("chat", new { _id = 3, jid_row_id = 6 });
                backup.Row("chat", new { _id = 4, jid_row_id = 3 });
                backup.Message(1, 1, true, 0, "Hi Alice");
                backup.Message(2, 1, false, 1, null);
                backup.Row("message_media", new { message_row_id = 2, file_path = "Media/WhatsApp Images/IMG-1.jpg", mime_type = "image/jpeg", file_hash = "h1", media_caption = "cat" });
                backup.Message(3, 1, false, 0, "see https://example.org/a");
                backup.Row("message_link", new { _id = 1, message_row_id = 3 });
                backup.Row("message_text", new { message_row_id = 3, page_title = "Example", description = "An example" });
                backup.Row("message_thumbnail", new { message_row_id = 3, thumbnail = new byte[] { 9, 9 } });
                backup.Message(4, 1, false, 4, null);
                backup.Row("message_vcard", new { _id = 1, message_row_id = 4, vcard = string.Format(Card, "Bob Builder") });
                backup.Message(5, 1, false, 5, null);
                backup.Row("message_location", new { message_row_id = 5, latitude = 52.5, longitude = 13.4 });
                backup.Message(6, 1, true, 66, "Lunch?");
                backup.Row("message_poll_option", new { _id = 1, message_row_id = 6, option_name = "Yes" });
                backup.Row("message_poll_option", new { _id = 2, message_row_id = 6, option_name = "No" });
                backup.Row("group_participant_user", new { group_jid_row_id = 5, user_jid_row_id = 3, rank = 2 });
                backup.Row("group_participant_user", new { group_jid_row_id = 5, user_jid_row_id = 4, rank = 0 });
                backup.Message(7, 2, false, 0, "hello team", 4);
                backup.Message(8, 2, false, 0, "ok", 3);
                backup.Message(9, 2, true, 0, "see you");
                backup.Message(10, 3, false, 0, "status");

                var merge = new FromAndroid2022(backup.Folder);
                var progress = new List<double>();
                merge.ConvertUniversalProgress += (value, text) => progress.Add(value);
                var chats = merge.GetWAChats();

                Assert.Equal(new[] { B.Alice, B.Group }, chats.Select(c => c.ChatAccount));
                Assert.True(progress.Count > 0 && progress.Zip(progress.Skip(1), (a, b) => a <= b).All(up => up), string.Join(" ", progress));

                var alice = chats[0];
                Assert.Equal("Alice", alice.ChatName);
                Assert.False(alice.IsGroup);
                Assert.Equal(100, Image.Identify(alice.ChatIconBytes).Width);
                var m = alice.Messages;
                Assert.Equal(6, m.Count);
                Assert.Equal((B.Own, B.Alice, "Hi Alice", MessageType.Text), (m[0].FromAccount, m[0].ToAccount, m[0].Text, m[0].MessageType));
                Assert.Null(m[0].Media);
                Assert.Equal((B.Alice, B.Own), (m[1].FromAccount, m[1].ToAccount));
                Assert.Equal((MessageType.Image, "cat", image, "h1"), (m[1].MessageType, m[1].Text, m[1].Media.MediaLocalPath, m[1].Media.AndroidData.file_hash));
                Assert.Equal((MessageType.URLText, "Example", "An example"), (m[2].MessageType, m[2].Link.Title, m[2].Link.Summary));
                Assert.Equal(new byte[] { 9, 9 }, m[2].Link.ThumbData);
                Assert.Equal((MessageType.VCard, "Bob Builder"), (m[3].MessageType, m[3].Media.VCardName));
                Assert.Equal((MessageType.Location, 52.5, 13.4), (m[4].MessageType, m[4].Media.Latitude, m[4].Media.Longitude));
                Assert.Equal((MessageType.Poll, 2), (m[5].MessageType, m[5].VoteAndroidData.Count));

                var team = chats[1];
                Assert.Equal("Team", team.ChatName);
                Assert.True(team.IsGroup);
                Assert.Equal(B.Bob, team.GroupInfo.CreatorJID);
                Assert.Equal(new[] { (B.Bob, true), (B.Carol, false) }, team.GroupMembers.Select(g => (g.MemberJID, g.IsAdmin)));
                Assert.Equal(new[] { (B.Carol, B.Carol), (B.Bob, "Bob"), (B.Own, null) }, team.Messages.Select(g => (g.FromAccount, g.FromAccountName)));
                Assert.All(team.Messages, g => Assert.Equal(B.Group, g.GroupAccount));
            }
        }

        [Fact]
        public void GetWACallsReadsTheCallLog()
        {
            using (var backup = new B().NewSchema())
            {
                backup.Row("call_log", new { _id = 1, jid_row_id = 2, from_me = 1, call_id = "C1", timestamp = B.Time(1), video_call = 0, duration = 60, call_result = 5, bytes_transferred = 1000 });
                backup.Row("call_log", new { _id = 2, jid_row_id = 3, from_me = 0, call_id = "C2", timestamp = B.Time(2), video_call = 1, duration = 30, call_result = 2 });
                backup.Row("call_log", new { _id = 3, jid_row_id = 99, from_me = 0, call_id = "C3" });

                var calls = new FromAndroid2022(backup.Folder).GetWACalls();

                Assert.Equal(new[] { "C1", "C2" }, calls.Select(c => c.call_id));
                Assert.Equal((B.Alice, "15550000002", false, false, 60.0, 5, 1000.0, (double)B.Time(1)), (calls[0].JidString, calls[0].PhoneNumber, calls[0].IsIncoming, calls[0].IsVideo, calls[0].Duration, calls[0].CallResult, calls[0].BytesReceived, calls[0].CallDate));
                Assert.Equal((B.Bob, true, true), (calls[1].JidString, calls[1].IsIncoming, calls[1].IsVideo));
            }
        }

        [Fact]
        public void DeletedRowsRecoveredByTheToolAreAddedAndMarked()
        {
            using (var backup = new B(wal: true).NewSchema())
            {
                backup.Row("chat", new { _id = 1, jid_row_id = 2 });
                backup.Message(1, 1, false, 0, "kept");
                backup.Message(2, 1, false, 0, "deleted");
                backup.Row("call_log", new { _id = 1, jid_row_id = 2, call_id = "C1" });
                backup.Row("call_log", new { _id = 2, jid_row_id = 3, call_id = "C2", from_me = 0, video_call = 1 });
                // The rows stay in the database file; only the -wal file deletes them.
                backup.Exec("PRAGMA wal_checkpoint(TRUNCATE)", "DELETE FROM message WHERE _id = 2", "DELETE FROM call_log WHERE _id = 2");

                Assert.Equal(new[] { "kept" }, new FromAndroid2022(backup.Folder).GetWAChats()[0].Messages.Select(m => m.Text));

                var merge = new FromAndroid2022(backup.Folder, true);
                var messages = merge.GetWAChats()[0].Messages;

                Assert.Equal(new[] { ("kept", false), ("deleted", true) }, messages.Select(m => (m.Text, m.IsDeleted)));
                // The deleted call was an incoming video call.
                Assert.Equal(new[] { ("C1", B.Alice, true, false), ("C2", B.Bob, true, true) }, merge.GetWACalls().Select(c => (c.call_id, c.JidString, c.IsIncoming, c.IsVideo)));
            }
        }

        [Fact]
        public void DeletedMediaWithoutTypeOrPathKeepsTheRecoveredRowsAfterIt()
        {
            using (var backup = new B(wal: true).NewSchema())
            {
                backup.Row("chat", new { _id = 1, jid_row_id = 2 });
                backup.Message(1, 1, false, 9, null);
                backup.Row("message_media", new { message_row_id = 1 });
                backup.Message(2, 1, false, 0, "see https://example.org/a");
                backup.Row("message_link", new { _id = 1, message_row_id = 2 });
                backup.Row("message_text", new { message_row_id = 2, page_title = "Example" });
                backup.Exec("PRAGMA wal_checkpoint(TRUNCATE)", "DELETE FROM message", "DELETE FROM message_media", "DELETE FROM message_link", "DELETE FROM message_text");

                var messages = new FromAndroid2022(backup.Folder, true).GetWAChats()[0].Messages;

                Assert.Equal((MessageType.URLText, "Example"), (messages[1].MessageType, messages[1].Link?.Title));
            }
        }

        [Fact]
        public void BackupWithoutAccountFileUsesThePlaceholderAccount()
        {
            using (var backup = new B().NewSchema())
            {
                backup.Row("chat", new { _id = 1, jid_row_id = 2 });
                backup.Message(1, 1, true, 0, "mine");

                var message = new FromAndroid2022(backup.Folder).GetWAChats()[0].Messages[0];

                Assert.Equal(("00000000@s.whatsapp.net", B.Alice), (message.FromAccount, message.ToAccount));
            }
        }

        [Fact]
        public void BackupWithoutMessageDatabaseGivesNoChatsOrCalls()
        {
            using (var backup = new B())
            {
                backup.Db.Close();
                File.Delete(Path.Combine(backup.Folder, "databases", "msgstore.db"));

                var merge = new FromAndroid2022(backup.Folder);

                Assert.Empty(merge.GetWAChats());
                Assert.Empty(merge.GetWACalls());
            }
        }

        [Fact]
        public void OlderSchemaMessagesKeepDirectionMediaLinksAndCards()
        {
            using (var backup = new B())
            {
                backup.Exec("CREATE TABLE jid (_id INTEGER PRIMARY KEY, user TEXT, server TEXT, raw_string TEXT)",
                    "CREATE TABLE chat (_id INTEGER PRIMARY KEY, jid_row_id INTEGER, subject TEXT)",
                    "CREATE TABLE messages (_id INTEGER PRIMARY KEY, key_remote_jid TEXT, key_from_me INTEGER, key_id TEXT, status INTEGER, data TEXT, timestamp INTEGER, media_wa_type INTEGER, media_name TEXT, thumb_image BLOB, remote_resource TEXT, received_timestamp INTEGER, receipt_server_timestamp INTEGER, origin INTEGER)",
                    "CREATE TABLE message_media (message_row_id INTEGER, file_path TEXT, media_job_uuid TEXT, mime_type TEXT)",
                    "CREATE TABLE message_link (_id INTEGER PRIMARY KEY, message_row_id INTEGER)");
                backup.Jids();
                backup.Row("chat", new { _id = 1, jid_row_id = 2 });
                backup.File(Path.Combine("WhatsApp", "Media", "WhatsApp Images", "IMG-2.jpg"), new byte[] { 1 });
                OldMessage(backup, 1, true, 0, "hello", null);
                OldMessage(backup, 2, false, 1, null, null);
                backup.Row("message_media", new { message_row_id = 2, file_path = "Media/WhatsApp Images/IMG-2.jpg", media_job_uuid = "ab12cd", mime_type = "image/jpeg" });
                OldMessage(backup, 3, false, 0, "look https://example.org/b now", Serialized(0x75, 0x72, Utf("[B"), new byte[8], 0x02, 0, 0, 0x78, 0x70, 0, 0, 0, 3, 1, 2, 3));
                backup.Row("message_link", new { _id = 1, message_row_id = 3 });
                OldMessage(backup, 4, false, 4, "", Serialized(0x73, 0x72, Utf("java.util.ArrayList"), new byte[8], 0x03, 0, 1, (byte)'I', Utf("size"), 0x78, 0x70, 0, 0, 0, 2,
                    0x77, 4, 0, 0, 0, 2, 0x74, Utf(string.Format(Card, "Bob")), 0x74, Utf(string.Format(Card, "Carol")), 0x78));

                var m = new FromAndroid2022(backup.Folder).GetWAChats()[0].Messages;

                Assert.Equal((B.Alice, true), (m[0].ToAccount, m[0].FromAccount != B.Alice));
                Assert.Equal((B.Alice, null), (m[1].FromAccount, m[1].ToAccount));
                Assert.True(File.Exists(m[1].Media.MediaLocalPath));
                Assert.Equal(Path.Combine(backup.Folder, "Media", B.Alice, "a", "b", "ab12cd.jpg"), m[1].Media.MediaLocalPath);
                Assert.Equal("image/jpeg", m[1].Media.AndroidData?.mime_type);
                Assert.Equal((MessageType.URLText, "https://example.org/b"), (m[2].MessageType, m[2].Link.Url));
                Assert.Equal(new byte[] { 1, 2, 3 }, m[2].Link.ThumbData);
                Assert.Equal("2 contacts_$!<Name-Separator>!$_Bob_$!<Name-Separator>!$_Carol", m[3].Media.VCardName);
            }
        }

        static void OldMessage(B backup, int id, bool fromMe, int type, string data, byte[] thumb)
        {
            backup.Row("messages", new { _id = id, key_remote_jid = B.Alice, key_from_me = fromMe ? 1 : 0, key_id = "K" + id, status = 13, data, timestamp = B.Time(id), media_wa_type = type, media_name = type == 4 ? "2 contacts" : null, thumb_image = thumb, received_timestamp = B.Time(id), receipt_server_timestamp = -1, origin = 0 });
        }

        /// <summary>
        /// A Java serialization stream of the given bytes and byte arrays after its header.
        /// </summary>
        static byte[] Serialized(params object[] parts)
        {
            var bytes = new List<byte> { 0xAC, 0xED, 0, 5 };
            foreach (var part in parts)
            {
                bytes.AddRange(part as byte[] ?? new[] { Convert.ToByte(part) });
            }
            return bytes.ToArray();
        }

        static byte[] Utf(string text)
        {
            byte[] utf = Encoding.UTF8.GetBytes(text);
            return new[] { (byte)(utf.Length >> 8), (byte)utf.Length }.Concat(utf).ToArray();
        }
    }
}
