using System.IO;
using System.Linq;
using Service.Export.Model.SocailModel;
using Service.Google;
using Xunit;
using B = Program.Tests.WhatsAppTestBackup;

namespace Program.Tests
{
    public class ServiceGoogleTests
    {
        [Fact]
        public void ByteBufferWritesBigEndianValues()
        {
            byte[] bytes = ByteBuffer.allocate(32).put(0x7F).putInt(1).putULong(2UL).putFloat(1f).array();
            Assert.Equal(new byte[] { 0x7F, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 2, 0x3F, 0x80, 0, 0 }, bytes);
        }

        [Fact]
        public void GetAndroidWhatsAppDataReadsChatsDeletedRowsCallsAndMedia()
        {
            using (var backup = new B(wal: true).NewSchema())
            {
                backup.Account();
                backup.Contacts((B.Alice, "Alice"));
                string image = backup.File(Path.Combine("WhatsApp", "Media", "WhatsApp Images", "IMG-1.jpg"), new byte[] { 1, 2 });
                backup.Row("chat", new { _id = 1, jid_row_id = 2 });
                backup.Message(1, 1, true, 0, "Hi Alice");
                backup.Message(2, 1, false, 1, null);
                backup.Row("message_media", new { message_row_id = 2, file_path = "Media/WhatsApp Images/IMG-1.jpg", mime_type = "image/jpeg" });
                backup.Message(3, 1, false, 0, "gone");
                backup.Row("call_log", new { _id = 1, jid_row_id = 2, from_me = 0, call_id = "C1", timestamp = B.Time(4), duration = 61 });
                backup.Row("call_log", new { _id = 2, jid_row_id = 3, from_me = 1, call_id = "C2", timestamp = B.Time(5), duration = 5 });
                // The row stays in the database file; only the -wal file deletes it.
                backup.Exec("PRAGMA wal_checkpoint(TRUNCATE)", "DELETE FROM message WHERE _id = 3");

                SocialDetailModel data = new GoogleService().GetAndroidWhatsAppData(backup.Folder, true);

                var chat = Assert.Single(data.ChatCollection);
                Assert.Equal(("Alice", B.Alice, false), (chat.ChatTitle, chat.Account, chat.IsGroup));
                Assert.Equal(new[] { ("Hi Alice", MsgTypeEnum.Text, true, false), (null, MsgTypeEnum.Image, false, false), ("gone", MsgTypeEnum.Text, false, true) },
                    chat.MsgList.Select(m => (m.MsgText, m.MsgType, m.IsSend, m.IsDeletedData)));
                Assert.Equal((image, "IMG-1.jpg"), (chat.MsgList[1].AttachUri, chat.MsgList[1].AttachFileName));
                Assert.Equal(new[] { ("Alice", "15550000002", MsgTypeEnum.CallType_IN, 61.0), ("15550000003", "15550000003", MsgTypeEnum.CallType_OUT, 5.0) },
                    data.CallCollection.SelectMany(g => g.CallList.Select(c => (g.CallTitle, c.PhoneNumber, c.CallType, c.Duration))));
            }
        }
    }
}
