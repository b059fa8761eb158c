using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using CalrivioLib.Parsers.Photo;
using DB.AndroidDataBase.Model.InfomationModel;
using Project.DB.WhatsApp.Model;
using Project.Enums.Data;
using Service.Export.Enums;
using Service.Export.ExportService.Android;
using Service.Export.Model.SocailModel;
using Service.Export.Tool;
using Utilities.AppTool;
using Utilities.Config;

using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The phones are stand-ins behind stubs/adb/adb.exe (put beside the program), each with the
    /// helper app's stand-in (stubs/PhoneHelper) answering for it; the export folder is a temporary one.
    /// </summary>
    [Collection("Stand-in phones")]
    public class ServiceExportTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
        private readonly AdbPhones _phones = new AdbPhones();
        private readonly List<IDisposable> _helpers = new List<IDisposable>();

        public ServiceExportTests()
        {
            Directory.CreateDirectory(_root);
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.CommonSetting_ExportLocationFolder, Path.Combine(_root, "export"), false);
            ResultDataManager.ClearRecord();
            string stubs = Path.Combine(AppContext.BaseDirectory, "stubs");
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.StartsWith(stubs))
            {
                Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
            }
        }

        public void Dispose()
        {
            _helpers.ForEach(p => p.Dispose());
            _phones.Dispose();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// A phone on adb with its helper app running; returns its storage folder.
        /// </summary>
        private string Phone(string serial)
        {
            _phones.Add(serial, "device");
            string folder = Path.Combine(AppContext.BaseDirectory, "phones", serial);
            _helpers.Add(new PhoneHelper.PhoneHelper(folder));
            return folder;
        }

        private string File(string name, byte[] data)
        {
            string path = Path.Combine(_root, name);
            System.IO.File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>
        /// The data as a WhatsApp media file holds it: encrypted with the keys the media key gives
        /// an image, followed by a 10-byte tag.
        /// </summary>
        private static byte[] Encrypted(byte[] data, byte[] mediaKey)
        {
            byte[] keys = HKDF.DeriveKey(HashAlgorithmName.SHA256, mediaKey, 112, new byte[32], Encoding.UTF8.GetBytes("WhatsApp Image Keys"));
            using (Aes aes = Aes.Create())
            {
                aes.Key = keys.Skip(16).Take(32).ToArray();
                return aes.EncryptCbc(data, keys.Take(16).ToArray()).Concat(new byte[10]).ToArray();
            }
        }

        private static bool Run(ExportToDeviceService export)
        {
            bool finished = false;
            export.ExportFinishedEvent += p => finished = p;
            export.StartExport();
            return finished;
        }

        [Fact]
        public void SendsFilesToAnAndroidPhoneAndInstallsAnApp()
        {
            string phone = Phone("EXPORT1");
            byte[] photo = Encoding.UTF8.GetBytes("photo bytes");
            string apk = Path.Combine(_root, "tool.apk");
            using (ZipArchive zip = ZipFile.Open(apk, ZipArchiveMode.Create))
            {
                zip.CreateEntry("AndroidManifest.xml");
            }
            var data = new Dictionary<DataCategory, List<object>>
            {
                { DataCategory.Photo, new List<object> { File("beach.jpg", photo) } },
                { DataCategory.Document, new List<object> { File("notes.txt", Encoding.UTF8.GetBytes("notes")) } },
                { DataCategory.Music, new List<object> { File("song.mp3", Encoding.UTF8.GetBytes("song")) } },
                { DataCategory.Apk, new List<object> { apk } }
            };

            Assert.True(Run(new ExportToDeviceService("EXPORT1", data, EExportType.PCToAndroid)));

            string sent = Directory.GetFiles(Path.Combine(phone, "fs", "storage", "emulated", "0"), "beach.jpg", SearchOption.AllDirectories).Single();
            Assert.Equal(photo, System.IO.File.ReadAllBytes(sent));
            Assert.EndsWith(Path.Combine("Photo", "beach.jpg"), sent);
            Assert.Single(Directory.GetFiles(phone, "notes.txt", SearchOption.AllDirectories));
            Assert.Single(Directory.GetFiles(phone, "song.mp3", SearchOption.AllDirectories));
            Assert.True(System.IO.File.Exists(Path.Combine(phone, "fs", "data", "app", "tool.apk")));
            Assert.Equal(4, ResultDataManager.Instance.SuccessCount);
        }

        [Fact]
        public void RestoresMessagesContactsCalendarsAndCallLogsOnAnAndroidPhone()
        {
            string phone = Phone("EXPORT2");
            string vcf = File("people.vcf", Encoding.UTF8.GetBytes("BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Ada Lovelace\r\nTEL;TYPE=CELL:+44 20 7946 0000\r\nEND:VCARD\r\n"));
            string ics = File("work.ics", Encoding.UTF8.GetBytes("BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nSUMMARY:Dentist\r\nDTSTART:20260105T090000Z\r\nDTEND:20260105T100000Z\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n"));
            var chat = new SMSChatDALModel { Address = "+15550100", SmsText = "see you" };
            chat.MessageList.Add(new SMSDALModel { SmsText = "lunch?", Date = 1767600000000, SmsType = 1 });
            chat.MessageList.Add(new SMSDALModel { SmsText = "see you", Date = 1767600060000, SmsType = 2 });
            var data = new Dictionary<DataCategory, List<object>>
            {
                { DataCategory.Contact, new List<object> { vcf } },
                { DataCategory.Calendar, new List<object> { ics } },
                { DataCategory.CallHistory, new List<object>
                    {
                        new CallHistoryDALModel { Address = "+15550123", Duration = 30, Date = 1767600000, CallingType = CallingFlags.Incoming },
                        new CallHistoryDALModel { Address = "+15550123", Duration = 0, Date = 1767603600, CallingType = CallingFlags.IncomingMissed }
                    } },
                { DataCategory.Chat, new List<object> { chat } }
            };

            Assert.True(Run(new ExportToDeviceService("EXPORT2", data, EExportType.PCToAndroid)));

            string restored = Path.Combine(phone, "restored");
            Assert.Contains("Ada Lovelace", System.IO.File.ReadAllText(Path.Combine(restored, "Contact.json")));
            Assert.Contains("+44 20 7946 0000", System.IO.File.ReadAllText(Path.Combine(restored, "Contact.json")));
            Assert.Contains("Dentist", System.IO.File.ReadAllText(Path.Combine(restored, "Calendar.json")));
            string calls = System.IO.File.ReadAllText(Path.Combine(restored, "CallHistory.json"));
            Assert.Contains("\"ccPhoneNumber\": \"+15550123\"", calls);
            Assert.Contains("\"hType\": \"3\"", calls);
            Assert.Contains("lunch?", System.IO.File.ReadAllText(Path.Combine(restored, "Chat.json")));
            Assert.Equal(1 + 1 + 2 + 2, ResultDataManager.Instance.SuccessCount);
        }

        [Fact]
        public void SendsPhotosFromAnIPhoneThroughAnArchivePushedWithAdb()
        {
            string phone = Phone("EXPORT3");
            string iphones = Path.Combine(_root, "iphones");
            Directory.CreateDirectory(Path.Combine(iphones, "IPHONE1", "DCIM"));
            byte[] photo = Encoding.UTF8.GetBytes("iphone photo");
            System.IO.File.WriteAllBytes(Path.Combine(iphones, "IPHONE1", "DCIM", "IMG_0001.JPG"), photo);
            Environment.SetEnvironmentVariable("IPHONES_DIR", iphones);
            var data = new Dictionary<DataCategory, List<object>>
            {
                { DataCategory.Photo, new List<object> { new NewPhoto { FileName = "IMG_0001.JPG", FilePath = "/DCIM/IMG_0001.JPG", FileSize = photo.Length } } }
            };

            Assert.True(Run(new ExportToDeviceService("IPHONE1", "EXPORT3", data, EExportType.AppleToAndroid)));

            string dcim = Path.Combine(phone, "fs", "storage", "emulated", "0", "DCIM");
            Assert.Equal(photo, System.IO.File.ReadAllBytes(Path.Combine(dcim, "Camera", "IMG_0001.JPG")));
            Assert.False(System.IO.File.Exists(Path.Combine(dcim, "Camera.tar")));
            Assert.Contains("Camera", System.IO.File.ReadAllText(Path.Combine(phone, "media_scanned")));
            Assert.Equal(1, ResultDataManager.Instance.SuccessCount);
        }

        [Fact]
        public void AnExportEndsWhenThePhoneGoesOfflineDuringTheTransfer()
        {
            Phone("EXPORT6");
            string iphones = Path.Combine(_root, "iphones");
            Directory.CreateDirectory(Path.Combine(iphones, "IPHONE2", "DCIM"));
            System.IO.File.WriteAllBytes(Path.Combine(iphones, "IPHONE2", "DCIM", "IMG_0002.JPG"), new byte[] { 1 });
            Environment.SetEnvironmentVariable("IPHONES_DIR", iphones);
            var data = new Dictionary<DataCategory, List<object>>
            {
                { DataCategory.Photo, new List<object> { new NewPhoto { FileName = "IMG_0002.JPG", FilePath = "/DCIM/IMG_0002.JPG", FileSize = 1 } } }
            };
            var export = new ExportToDeviceService("IPHONE2", "EXPORT6", data, EExportType.AppleToAndroid);
            export.ExportProgressChangedEvent += p =>
            {
                if (p >= 40)
                {
                    _phones.Write("EXPORT6", "state", "offline");
                }
            };

            Assert.True(Task.Run(() => Run(export)).Wait(TimeSpan.FromSeconds(60)));
        }

        [Fact]
        public void UnsupportedCategoriesAndMissingFilesAreNotSent()
        {
            string phone = Phone("EXPORT4");
            string missing = Path.Combine(_root, "gone.jpg");
            var data = new Dictionary<DataCategory, List<object>>
            {
                { DataCategory.Notes, new List<object> { File("note.txt", new byte[] { 1 }) } },
                { DataCategory.Photo, new List<object> { missing } }
            };

            Run(new ExportToDeviceService("EXPORT4", data, EExportType.PCToAndroid));

            Assert.False(Directory.Exists(Path.Combine(phone, "fs")));
            var result = Assert.Single(ResultDataManager.Instance.ResultList);
            Assert.Equal(EnumTransferResult.SourceFileIsEmpty, result.Result);
            Assert.Equal(missing, result.Item);
            Assert.Equal(0, ResultDataManager.Instance.SuccessCount);
        }

        [Fact]
        public void WritesSimContactsCallLogsAndMessagesToThePc()
        {
            ConfigTool.Instance.SetValueOfSecondNode(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.FileSaveFormat_Calllog, "csv", false);
            var contact = new IMBContact { CName = "Grace Hopper" };
            contact.Phone.Add(new IMBContact.Types.Phone { PNumber = "+15550142" });
            var sms = new IMBSMSChat { CName = "Bob" };
            sms.SmsMessage.Add(new IMBSMSChat.Types.Message { MName = "on my way", MDate = 1767600000000, MKindType = 2 });
            var data = new Dictionary<DataCategory, List<object>>
            {
                { DataCategory.SIMContacts, new List<object> { contact } },
                { DataCategory.CallHistory, new List<object> { new CallHistoryDALModel { Address = "+15550123", Name = "Carol", Duration = 5, Date = 1767600000, CallingType = CallingFlags.IncomingMissed } } },
                { DataCategory.SMS, new List<object> { sms } },
                { DataCategory.Photo, new List<object> { "photo.jpg" } }
            };
            var export = new ExportToPCService("EXPORT5", data);
            bool finished = false;
            export.ExportFinishedEvent += p => finished = p;

            export.StartExport();

            Assert.True(finished);
            string folder = Service.Export.ExportService.ExportBase.ExportPath;
            string card = System.IO.File.ReadAllText(Path.Combine(folder, "SIMContacts", "Contacts.vcf"));
            Assert.Contains("FN:Grace Hopper", card);
            Assert.Contains(":+15550142", card);
            string calls = System.IO.File.ReadAllText(Path.Combine(folder, "CallHistory", "CallLogs.csv"));
            Assert.Contains("\"Carol\",\"+15550123\",\"InComing_Missed\"", calls);
            Assert.Contains("on my way", System.IO.File.ReadAllText(Path.Combine(folder, "Messages", "Bob.html")));
            Assert.Equal(3, ResultDataManager.Instance.SuccessCount);
            Assert.Equal(EnumTransferResult.Failed, Assert.Single(ResultDataManager.Instance.ResultList).Result);
        }

        [Fact]
        public void AGifInAMessageWithOtherAttachmentsKeepsItsOwnName()
        {
            var message = new IMBSMSChat.Types.Message { MName = "look", MDate = 1767600000000 };
            message.Attachment.Add(new IMBSMSChat.Types.Message.Types.Attachment { ACt = "image/jpeg", ACl = "cat" });
            message.Attachment.Add(new IMBSMSChat.Types.Message.Types.Attachment { ACt = "image/gif", ACl = "dance" });
            var sms = new IMBSMSChat { CName = "Dan" };
            sms.SmsMessage.Add(message);

            new ExportToPCService("EXPORT7", new Dictionary<DataCategory, List<object>> { { DataCategory.SMS, new List<object> { sms } } }).StartExport();

            string page = System.IO.File.ReadAllText(Path.Combine(Service.Export.ExportService.ExportBase.ExportPath, "Messages", "Dan.html"));
            Assert.Contains(Path.Combine("Attachment", "dance.gif"), page);
        }

        [Fact]
        public void ExportsAWhatsAppChatToHtmlWithItsMediaDownloadedAndDecrypted()
        {
            byte[] picture = Encoding.UTF8.GetBytes("a picture of the sea");
            byte[] mediaKey = Enumerable.Range(1, 32).Select(p => (byte)p).ToArray();
            Directory.CreateDirectory(Path.Combine(_root, "served", "m"));
            System.IO.File.WriteAllBytes(Path.Combine(_root, "served", "m", "sea.enc"), Encrypted(picture, mediaKey));
            using (FirmwareServer.FirmwareServer server = new FirmwareServer.FirmwareServer(Path.Combine(_root, "served")))
            {
                var wachat = new WAChat { ChatName = "Alice" };
                var messages = new[]
                {
                    new WAMessage { StanzaID = "1", MessageType = MessageType.Text, Text = "hello", Media = new WAMedia() },
                    new WAMessage { StanzaID = "2", MessageType = MessageType.Image, Media = new WAMedia { MediaName = "sea.jpg", MediaUrl = server.Url + "/m/sea.enc", MediaKey = mediaKey, MimeType = "image/jpeg" } },
                    new WAMessage { StanzaID = "3", MessageType = MessageType.Location, Media = new WAMedia { Latitude = 51.5, Longitude = -0.12 } },
                    new WAMessage { StanzaID = "4", MessageType = MessageType.Contact, Media = new WAMedia { VCardName = "Bob", VCardString = "BEGIN:VCARD\nFN:Bob\nTEL:+15550111\nEND:VCARD" } }
                };
                wachat.Messages.AddRange(messages);
                var types = new[] { MsgTypeEnum.Text, MsgTypeEnum.Image, MsgTypeEnum.Location, MsgTypeEnum.Contact };
                var chat = new SocialChatModel { ChatTitle = "Alice", Account = "15550000002@s.whatsapp.net", OriginalData = wachat };
                for (int i = 0; i < messages.Length; i++)
                {
                    chat.MsgList.Add(new SocialMsgModel { IsChecked = true, MsgDatetime = new DateTime(2026, 1 + i, 5, 9, 0, 0), MsgText = messages[i].Text, MsgType = types[i], OriginalData = messages[i] });
                }
                var export = new ChatHistoryToHtml(DataCategory.WhatsApp) { socialDetailModel = new SocialDetailModel() };
                export.socialDetailModel.ChatCollection.Add(chat);

                export.HistoryToExport();

                string folder = Path.Combine(Service.Export.ExportService.ExportBase.ExportPath, "WhatsApp");
                string html = System.IO.File.ReadAllText(Path.Combine(folder, "Alice.html"));
                Assert.DoesNotContain("REPLACE_DATA", html);
                Assert.Contains("\"chat_name\":\"Alice\"", html);
                Assert.Contains("\"text\":\"hello\"", html);
                Assert.Contains("\"type\":\"image\"", html);
                Assert.Contains("\"latitude\":51.5,\"longtitude\":-0.12", html);
                Assert.Contains("\"contactName\":\"Bob\"", html);
                Assert.Equal(4, html.Split("\"type\":\"system\"").Length - 1);
                Assert.Equal(picture, System.IO.File.ReadAllBytes(Path.Combine(folder, "Attachment", "sea.jpg")));
                Assert.Contains("TEL:+15550111", System.IO.File.ReadAllText(Path.Combine(folder, "Attachment", "Bob.vcf")));
                Assert.Equal(4, ResultDataManager.Instance.SuccessCount);
            }
        }

        [Fact]
        public void SameNamedAttachmentsOfAWhatsAppChatAreEachKeptAndLinked()
        {
            byte[] mediaKey = Enumerable.Range(1, 32).Select(p => (byte)p).ToArray();
            Directory.CreateDirectory(Path.Combine(_root, "served", "m"));
            System.IO.File.WriteAllBytes(Path.Combine(_root, "served", "m", "1.enc"), Encrypted(Encoding.UTF8.GetBytes("first sea"), mediaKey));
            System.IO.File.WriteAllBytes(Path.Combine(_root, "served", "m", "2.enc"), Encrypted(Encoding.UTF8.GetBytes("second sea"), mediaKey));
            Directory.CreateDirectory(Path.Combine(_root, "one"));
            Directory.CreateDirectory(Path.Combine(_root, "two"));
            using (FirmwareServer.FirmwareServer server = new FirmwareServer.FirmwareServer(Path.Combine(_root, "served")))
            {
                var wachat = new WAChat { ChatName = "Eve" };
                var chat = new SocialChatModel { ChatTitle = "Eve", OriginalData = wachat };
                for (int i = 1; i <= 2; i++)
                {
                    var sea = new WAMessage { StanzaID = "s" + i, MessageType = MessageType.Image, Media = new WAMedia { MediaName = "sea.jpg", MediaUrl = server.Url + $"/m/{i}.enc", MediaKey = mediaKey, MimeType = "image/jpeg" } };
                    var card = new WAMessage { StanzaID = "c" + i, MessageType = MessageType.Contact, Media = new WAMedia { VCardName = "Bob", VCardString = $"BEGIN:VCARD\nFN:Bob\nTEL;type=CELL:+1555011{i}\nEND:VCARD" } };
                    wachat.Messages.AddRange(new[] { sea, card });
                    string photo = Path.Combine(_root, i == 1 ? "one" : "two", "a.jpg");
                    System.IO.File.WriteAllBytes(photo, new byte[] { (byte)i });
                    chat.MsgList.Add(new SocialMsgModel { IsChecked = true, MsgType = MsgTypeEnum.Image, AttachUri = photo, AttachFileName = "a.jpg", OriginalData = new WAMessage { MessageType = MessageType.Image } });
                    chat.MsgList.Add(new SocialMsgModel { IsChecked = true, MsgType = MsgTypeEnum.Image, OriginalData = sea });
                    chat.MsgList.Add(new SocialMsgModel { IsChecked = true, MsgType = MsgTypeEnum.Contact, OriginalData = card });
                }
                var export = new ChatHistoryToHtml(DataCategory.WhatsApp) { socialDetailModel = new SocialDetailModel() };
                export.socialDetailModel.ChatCollection.Add(chat);

                export.HistoryToExport();

                string folder = Path.Combine(Service.Export.ExportService.ExportBase.ExportPath, "WhatsApp");
                string html = System.IO.File.ReadAllText(Path.Combine(folder, "Eve.html"));
                Assert.Contains("\"url\":\"Attachment\\/a(1).jpg\"", html);
                Assert.Contains("\"url\":\"Attachment\\/Bob(1).vcf\"", html);
                Assert.Contains("\"contactNumber\":\"+15550112\"", html);
                Assert.Equal("first sea", System.IO.File.ReadAllText(Path.Combine(folder, "Attachment", "sea.jpg")));
                Assert.Equal("second sea", System.IO.File.ReadAllText(Path.Combine(folder, "Attachment", "sea(1).jpg")));
            }
        }

        [Fact]
        public void DecryptingAFileThatAlreadyHasItsTypesNameKeepsIt()
        {
            byte[] mediaKey = Enumerable.Range(1, 32).Select(p => (byte)p).ToArray();
            File("shell.jpg", Encrypted(Encoding.UTF8.GetBytes("a shell"), mediaKey));

            string decrypted = Service.Export.Tool.ChatHistoryExport.Attachment.Decrypt("image/jpeg", Convert.ToBase64String(mediaKey), _root + "//shell.jpg");

            Assert.Equal("a shell", System.IO.File.ReadAllText(decrypted));
        }
    }
}
