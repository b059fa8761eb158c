/*
 * Exports the chats held in socialDetailModel to standalone HTML pages by replacing the
 * REPLACE_DATA placeholder of a template, embedded as an assembly resource, with JSON built from
 * each chat's messages. HistoryToExport drives the run: it resolves _savePath, sets _count, and
 * for each chat either records a cancel or calls AddSignleWhatsAppChat, then advances _index and
 * raises progress. AddSignleWhatsAppChat copies or downloads attachments into an attachment
 * folder, writes avatar, thumbnail and vCard files under _savePath, and links them from the page
 * by relative paths. It then reports the written page through OnSignleFileExported in blocks of
 * 100 messages. AddSignleChat and CreatePrintModel build a different ChatModel list for a second
 * template, which also takes a style block.
 */
using calriVio.HttpLib;
using Service.Export.Enum;
using Service.Export.ExportService;
using Service.Export.Model.SocailModel;
using Service.Export.Style;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using Utilities;
using Utilities.AppTool;
using Utilities.CorrectString;
using Utilities.FileOperation;
using Utilities.Extensions;
using Utilities.UnitConversion;
using Project.Enums.SocialApp;
using Project.DB.WhatsApp.Model;
using System.Collections.ObjectModel;
using Project.Enums.Data;

namespace Service.Export.Tool
{
    /// <summary>
    /// Members used here but not declared in this class, such as socialDetailModel, _savePath,
    /// _count, _index, stopFlag, IsSkip, CheckThread, GetNewSavePath and OnSignleFileExported, are
    /// inherited from HistoryExport.
    /// </summary>
    public class ChatHistoryToHtml : HistoryExport
    {
        /// <summary>
        /// Used only to work out the default export folder when no _savePath has been set. With the
        /// parameterless constructor it keeps the enum's default value.
        /// </summary>
        DataCategory _dataCategory;

        public ChatHistoryToHtml()
        { }

        public ChatHistoryToHtml(DataCategory dataCategory)
        {
            _dataCategory = dataCategory;
        }

        /// <summary>
        /// The base call runs first, so anything it prepares is in place before the save path and
        /// counters are set here.
        /// </summary>
        public override void HistoryToExport()
        {
            base.HistoryToExport();
            // A path the caller set in advance is kept. Only a null path falls back to the
            // category's export folder.
            if (this._savePath == null)
                this._savePath = ExportBase.GetExportPath(_dataCategory);

            // _count includes every chat, even ones that are later skipped or have no message
            // list, while _index only advances for chats that reach the export attempt. Progress
            // can therefore end below _count.
            this._count = this.socialDetailModel.ChatCollection.Count();

            foreach (var chat in socialDetailModel.ChatCollection)
            {
                CheckThread();

                // The loop does not break when skipping. Each remaining chat is recorded as a
                // cancelled ChatExport result, one record per chat.
                if (base.IsSkip)
                {
                    ResultDataManager.Instance.Record(TransmissionType.ChatExport, EnumTransferResult.cancel, chat);
                    continue;
                }

                // A chat with a null MsgList is passed over with no result record and no progress
                // step.
                if (chat.MsgList == null) continue;

                // With stopFlag set, every file under _savePath, subfolders included, is deleted
                // before this chat is written.
                if (stopFlag)
                {
                    foreach (string file in Directory.GetFiles(_savePath, "*.*", SearchOption.AllDirectories))
                    {
                        File.Delete(file);
                    }
                }

                // A failure in one chat is only traced. _index and the progress event still
                // advance, and the next chat is processed.
                try
                {
                    AddSignleWhatsAppChat(chat);
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Failed add single chat {0}", ex.Message);
                }

                this._index++;
                base.ProgressValueEvent();
            }
            if (stopFlag)
                CleanExportPath();
        }


        /// <summary>
        /// Picks a document icon type by substring match on the name, checked in a fixed order
        /// where the first hit wins. "report.docx" gives doc, "sheet.xlsx" gives xls, and
        /// "a.pdf.txt" gives pdf because pdf is tested first. The match is case-sensitive, so
        /// "A.PDF" gives generic. Null or empty names also give generic.
        /// </summary>
        private string GetWhatsAppMediaType(string docName)
        {
            if (string.IsNullOrEmpty(docName)) return WhatsAppDocType.generic;

            if (docName.Contains(".pdf"))
                return WhatsAppDocType.pdf;
            else if (docName.Contains(".xls"))
                return WhatsAppDocType.xls;
            else if (docName.Contains(".doc"))
                return WhatsAppDocType.doc;
            else if (docName.Contains(".txt"))
                return WhatsAppDocType.txt;
            else if (docName.Contains(".ppt"))
                return WhatsAppDocType.ppt;
            else
                return WhatsAppDocType.generic;
        }

        /// <summary>
        /// Same ordered substring matching, but on a MIME type. "application/msword" gives doc, and
        /// an Office spreadsheet type gives xls through "spreadsheet". "text/plain" gives txt, and
        /// a presentation type gives ppt. Anything unmatched gives generic. mimeType must be
        /// non-null, since Contains is called on it directly.
        /// </summary>
        private string GetWhatsAppMimeType(string mimeType)
        {
            if (mimeType.Contains("pdf"))
                return WhatsAppDocType.pdf;
            else if (mimeType.Contains("excel") || mimeType.Contains("spreadsheet"))
                return WhatsAppDocType.xls;
            else if (mimeType.Contains("word"))
                return WhatsAppDocType.doc;
            else if (mimeType.Contains("text"))
                return WhatsAppDocType.txt;
            else if (mimeType.Contains("powerpoint") || mimeType.Contains("presentation"))
                return WhatsAppDocType.ppt;
            else
                return WhatsAppDocType.generic;
        }

        /// <summary>
        /// Builds and writes one HTML page for a chat. Only messages whose IsChecked is true are
        /// included, and each calendar day is preceded by a system row holding the date. Any
        /// exception thrown here reaches HistoryToExport, which traces it and moves on.
        /// </summary>
        private void AddSignleWhatsAppChat(SocialChatModel chat)
        {
            // The template is read again for each chat. A null result means no page, files or
            // success counts for this chat.
            var html = GetWhatsAppHtmlData();
            if (html != null)
            {
                // The relative urls built below use only this folder's own name plus the file
                // name, so they resolve against the page in _savePath as long as the folder is a
                // direct child of it.
                string dataPath = GetNewSavePath(_savePath, @"\Attachment");
                Directory.CreateDirectory(dataPath);

                // The avatar folder is shared by all chats. Each call makes a new file name from a
                // Guid hash code, a signed int, so a name may start with a minus sign.
                string imgPath = Path.Combine(_savePath, "Head Portrait");
                Directory.CreateDirectory(imgPath);

                imgPath = Path.Combine(imgPath, Guid.NewGuid().GetHashCode() + ".png");
                // The avatar file is written only when icon bytes exist. File.Exists on imgPath
                // later decides whether the page gets a chat icon.
                if (chat.IconBytes != null)
                {
                    File.WriteAllBytes(imgPath, chat.IconBytes);
                }

                bool isAddDate = false;
                // Starting at DateTime.MinValue makes the first checked message always open a new
                // day. For checked messages on days A, A, B the list becomes: date A, message,
                // message, date B, message. A day that comes back after a different day gets a
                // second date row.
                DateTime startDay = DateTime.MinValue;
                var msgModels = new List<WhatsAppMessageModel>();
                // OriginalData must be a WAChat here. It is needed below to look up media by
                // StanzaID.
                var wachat = (WAChat)chat.OriginalData;
                foreach (var editMod in chat.MsgList)
                {
                    // IsChecked is nullable, so both null and false drop the message, and a
                    // dropped message does not change startDay.
                    if (editMod.IsChecked == true)
                    {
                        if (startDay != editMod.MsgDatetime.Date)
                        {
                            startDay = editMod.MsgDatetime.Date;
                            isAddDate = true;
                        }

                        if (isAddDate)
                        {
                            var dateModel = new WhatsAppMessageModel();
                            // Date rows carry warning false, which sets them apart from real
                            // system messages, which set warning true further down.
                            dateModel.type = WhatsAppMessageType.system;
                            dateModel.warning = false;
                            dateModel.text = editMod.MsgDatetime.ToString("yyyy-MM-dd");
                            msgModels.Add(dateModel);
                            isAddDate = false;
                        }

                        var msgModel = new WhatsAppMessageModel();
                        msgModel.text = editMod.MsgText;
                        msgModel.fromMe = editMod.IsSend;
                        // Time uses the 24-hour "HH:mm" form, and the date row above uses
                        // "yyyy-MM-dd".
                        msgModel.time = editMod.MsgDatetime.ToString("HH:mm");

                        // A local attachment file that still exists takes priority. It is copied
                        // into the attachment folder, and no download is tried for this message.
                        if (editMod.AttachUri != null && (new FileInfo(editMod.AttachUri)).Exists)
                        {
                            string name = CorrectStringTool.TryGetFileName(editMod.AttachFileName);
                            // Names that yield nothing fall back to a 32-digit hex Guid with no
                            // hyphens.
                            if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString("N");
                            string path = FileTool.GetAvailableFilePath(dataPath, name);
                            FileTool.CopyFile(editMod.AttachUri, path);
                            // The url is set only if the copy left a file at the chosen path. It
                            // has the form "folder/file" with a forward slash, so the page can
                            // link to it.
                            if (path.IsExistsFile())
                            {
                                msgModel.url = System.IO.Directory.GetParent(path).Name + "/" + Path.GetFileName(path);
                            }
                        }
                        else if (editMod.MsgType != MsgTypeEnum.Text
                                && editMod.MsgType != MsgTypeEnum.Link
                                && editMod.MsgType != MsgTypeEnum.System
                                && editMod.MsgType != MsgTypeEnum.Location
                                && editMod.MsgType != MsgTypeEnum.Contact
                                && editMod.MsgType != MsgTypeEnum.Contacts
                                && editMod.MsgType != MsgTypeEnum.Call
                                && editMod.MsgType != MsgTypeEnum.RealTimeLocation
                                && editMod.MsgType != MsgTypeEnum.Vote)
                        {
                            var waMsg = (WAMessage)editMod.OriginalData;
                            if (waMsg != null)
                            {
                                // First requires a message with the same StanzaID in the chat's
                                // original message list. If none exists, the exception ends this
                                // chat.
                                var media = wachat.Messages.First(ms => ms.StanzaID == waMsg.StanzaID).Media;
                                if (media != null)
                                {
                                    Downloader downloader = new Downloader();
                                    downloader.DownloadingCallback += (s, e) =>
                                    {
                                    };
                                    // A known local path replaces MediaName with that path's file
                                    // name, and this assignment stays on the WAMedia object.
                                    if (media.MediaLocalPath != null)
                                    {
                                        media.MediaName = Path.GetFileName(media.MediaLocalPath);
                                    }
                                    string fileName = CorrectStringTool.TryGetFileName(media.MediaName);
                                    // "." and ".." are rejected because as file names they would
                                    // point at the attachment folder itself or at its parent.
                                    if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                                        fileName = Guid.NewGuid().ToString("N");
                                    string path = FileTool.GetAvailableFilePath(dataPath, fileName);
                                    bool downloaded = false;
                                    // A download exception is only traced. downloaded stays false,
                                    // so url remains unset.
                                    try
                                    {
                                        downloaded = downloader.Download(media.MediaUrl, path);
                                    }
                                    catch (Exception ex)
                                    {
                                        Trace.TraceWarning("download attactment ex: " + ex.Message);
                                    }
                                    if (downloaded)
                                    {
                                        // The url is set to the path DecryptFile returns, as it
                                        // stands, rather than being reduced to "folder/file" as in
                                        // the copy branch.
                                        path = DecryptFile(media, path);
                                        msgModel.url = path;
                                    }
                                }
                            }
                        }

                        // Sets the page type and the type-specific fields. MsgType values with no
                        // case here, Call among them, leave msgModel.type unassigned.
                        switch (editMod.MsgType)
                        {
                            case MsgTypeEnum.Link:
                                msgModel.type = WhatsAppMessageType.link;
                                // For links the link's own url and title replace any copied
                                // attachment url and the message text.
                                msgModel.url = editMod.Link.Url;
                                msgModel.text = editMod.Link.Title;
                                break;
                            case MsgTypeEnum.CircleVideo:
                                msgModel.type = WhatsAppMessageType.circle_video;
                                break;
                            case MsgTypeEnum.Text:
                                msgModel.type = WhatsAppMessageType.text;
                                break;
                            case MsgTypeEnum.Gif:
                            case MsgTypeEnum.GifRemark:
                                // Gif messages are shown with the video type.
                                msgModel.type = WhatsAppMessageType.video;
                                break;
                            case MsgTypeEnum.Image:
                            case MsgTypeEnum.ImageRemark:
                                msgModel.type = WhatsAppMessageType.image;
                                var waMesgI = editMod.OriginalData as WAMessage;
                                if (waMesgI != null)
                                {
                                    // Face and Rehand message types are shown as face. Every other
                                    // image stays image, and a missing WAMessage also leaves
                                    // image.
                                    msgModel.type = waMesgI.MessageType == MessageType.Face || waMesgI.MessageType == MessageType.Rehand
                                        ? WhatsAppMessageType.face
                                        : WhatsAppMessageType.image;
                                }
                                break;
                            case MsgTypeEnum.Location:
                                msgModel.type = WhatsAppMessageType.location;
                                if (editMod.OriginalData != null)
                                {
                                    // Location needs OriginalData to be a WAMessage with non-null
                                    // Media.
                                    msgModel.latitude = ((WAMessage)editMod.OriginalData).Media.Latitude;
                                    msgModel.longtitude = ((WAMessage)editMod.OriginalData).Media.Longitude;
                                }
                                break;
                            case MsgTypeEnum.System:
                                msgModel.type = WhatsAppMessageType.system;
                                msgModel.warning = true;
                                break;
                            case MsgTypeEnum.Video:
                            case MsgTypeEnum.VideoRemark:
                                msgModel.type = WhatsAppMessageType.video;
                                if (editMod.OriginalData != null)
                                {
                                    // width and height are read through .Value, so both must be
                                    // present on AndroidData whenever OriginalData is set.
                                    msgModel.videoWidth = ((WAMessage)editMod.OriginalData).Media.AndroidData.width.Value;
                                    msgModel.videoHeight = ((WAMessage)editMod.OriginalData).Media.AndroidData.height.Value;

                                    var thumb = ((WAMessage)editMod.OriginalData).ThumbnailAndroidData;
                                    if (thumb != null && thumb.thumbnail != null)
                                    {
                                        // Thumbnails are named by message_row_id, so the same id
                                        // always maps to the same file. The page path uses a
                                        // forward slash and is relative to _savePath.
                                        string thumbPath = Path.Combine(_savePath, "thumbnail");
                                        Directory.CreateDirectory(thumbPath);
                                        File.WriteAllBytes(Path.Combine(thumbPath, thumb.message_row_id.ToString() + ".png"), thumb.thumbnail);
                                        msgModel.videoThumbnailPath = "thumbnail/" + thumb.message_row_id.ToString() + ".png";
                                    }
                                }
                                break;
                            case MsgTypeEnum.Audio:
                            case MsgTypeEnum.Voice:
                                msgModel.type = WhatsAppMessageType.audio;
                                break;
                            case MsgTypeEnum.Contact:
                            case MsgTypeEnum.Contacts:
                                msgModel.type = WhatsAppMessageType.contact;
                                if (editMod.OriginalData != null)
                                {
                                    msgModel.contactName = ((WAMessage)editMod.OriginalData).Media.VCardName;
                                    if (((WAMessage)editMod.OriginalData).Media.VCardString != null)
                                    {
                                        // The vCard is split into lines, and the first line whose
                                        // part before the first ':' contains "TEL" supplies the
                                        // number. Splitting into at most two parts keeps any later
                                        // colons. For "TEL;type=CELL:+100" the number is "+100".
                                        // With CRLF line endings, a trailing '\r' stays on the
                                        // number.
                                        string[] vCards = ((WAMessage)editMod.OriginalData).Media.VCardString.Split('\n');
                                        if (vCards.FirstOrDefault(v => v.Split(':')[0].Contains("TEL")) != null)
                                        {
                                            msgModel.contactNumber = vCards.First(v => v.Split(':')[0].Contains("TEL"))
                                                                           .Split(new[] { ':' }, 2).Last();
                                        }
                                    }
                                    else
                                        msgModel.contactNumber = ((WAMessage)editMod.OriginalData).Media.VCardString;

                                    // A .vcf file is written even when VCardString is null, and
                                    // then it is empty. Its name comes from the contact name
                                    // without extension, or a Guid when that is empty.
                                    string name = CorrectStringTool.TryGetFileNameWithoutExtension(msgModel.contactName);
                                    if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString("N");
                                    name += ".vcf";
                                    string path = FileTool.GetAvailableFilePath(dataPath, name);
                                    File.WriteAllBytes(path, Encoding.UTF8.GetBytes(((WAMessage)editMod.OriginalData).Media.VCardString ?? ""));
                                    if (path.IsExistsFile())
                                    {
                                        msgModel.url = System.IO.Directory.GetParent(path).Name + "/" + Path.GetFileName(path);
                                    }
                                }
                                break;
                            case MsgTypeEnum.File:
                            case MsgTypeEnum.Document:
                                #region add document
                                msgModel.type = WhatsAppMessageType.doc;

                                // Without Media or OriginalData, the child messages decide the
                                // look. The last matching child sets the type, and a Text child
                                // supplies the text. For children [Image, Text] the result is
                                // image with that child's text. The break leaves every doc field
                                // unset.
                                if (editMod.Media == null)
                                {
                                    if (editMod.OriginalData == null)
                                    {
                                        foreach (var item in editMod.MesChild)
                                        {
                                            if (item.MsgType == MsgTypeEnum.Image)
                                                msgModel.type = WhatsAppMessageType.image;
                                            else if (item.MsgType == MsgTypeEnum.Audio)
                                                msgModel.type = WhatsAppMessageType.audio;
                                            else if (item.MsgType == MsgTypeEnum.Video)
                                                msgModel.type = WhatsAppMessageType.video;
                                            else if (item.MsgType == MsgTypeEnum.Gif)
                                                msgModel.type = WhatsAppMessageType.image;
                                            else if (item.MsgType == MsgTypeEnum.Text)
                                                msgModel.text = item.MsgText;
                                        }
                                        break;
                                    }
                                    // With only OriginalData, the message text is taken as the
                                    // document name. The size is fixed at "0KB" and the type is
                                    // guessed from the name.
                                    msgModel.docName = ((WAMessage)editMod.OriginalData).Text;
                                    msgModel.docSize = "0KB";
                                    msgModel.docType = GetWhatsAppMediaType(msgModel.docName);
                                }
                                else
                                {
                                    // With Media present, the size string and type come from the
                                    // media's FileSize and MIME type.
                                    msgModel.docName = editMod.Media.MediaName;
                                    msgModel.docSize = UnitTool.GetFileSizeString(editMod.Media.FileSize);
                                    msgModel.docType = GetWhatsAppMimeType(editMod.Media.MimeType);

                                }
                                #endregion add document
                                break;
                            case MsgTypeEnum.Vote:
                                #region
                                // For votes the message text becomes the title and text is
                                // cleared. Two localized count labels are passed to the page
                                // together with the option list.
                                msgModel.type = WhatsAppMessageType.vote;
                                msgModel.title = editMod.MsgText;
                                msgModel.text = null;
                                // totalCount and subs are both parsed from the same VoteCount
                                // strings, so the total always equals the sum of the sub counts.
                                msgModel.totalCount = GetTotalCount(editMod.VoteAndroidDatas);
                                msgModel.countText = Resource.Utilities.ResourceManager.GetResourceValue("whatsApp_Option_Ticket_Count");
                                msgModel.countTexts = Resource.Utilities.ResourceManager.GetResourceValue("whatsApp_Option_Ticket_Counts");
                                msgModel.subs = GetSubVote(editMod.VoteAndroidDatas);
                                #endregion
                                break;
                        }

                        // Added after any date row, so each date row comes first in its day.
                        msgModels.Add(msgModel);
                    }
                }

                var waModel = new WhatsAppChatModel();
                waModel.chat_list = msgModels;
                waModel.chat_name = chat.ChatTitle;
                // imgPath is new on every call, so a chat gets an icon only if its own IconBytes
                // were written above.
                if (File.Exists(imgPath))
                {
                    System.IO.DirectoryInfo parentDir = System.IO.Directory.GetParent(imgPath);
                    waModel.chat_icon = parentDir.Name + "/" + CorrectStringTool.TryGetFileName(imgPath);
                }


                // The model is serialized to UTF-8 JSON in memory, then read back as a string.
                // Position is reset to 0 first, because the writer leaves the stream at its end.
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(WhatsAppChatModel));
                var data = "";
                using (MemoryStream stream = new MemoryStream())
                {
                    jsonSerializer.WriteObject(stream, waModel);
                    stream.Position = 0;
                    using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                    {
                        data = sr.ReadToEnd();
                    }
                }

                // Every REPLACE_DATA occurrence in the template is replaced with the raw JSON.
                string htmlData = Encoding.UTF8.GetString(html).Replace("REPLACE_DATA", data);
                // The page is named after the chat title passed through GetAttFileName and is
                // written in _savePath.
                string targetPath = Path.Combine(_savePath, CorrectStringTool.GetAttFileName(chat.ChatTitle) + ".html");
                targetPath = FileTool.GetAvailableFilePath(targetPath);

                File.WriteAllBytes(targetPath, Encoding.UTF8.GetBytes(htmlData));
                // Success is reported in blocks of 100 of MsgList.Count, which includes unchecked
                // messages. For 250 messages, exportCount is 2: block 1 adds 100, and block 2,
                // marked last, adds 250 − 100 = 150. With fewer than 100 messages a single last
                // block adds the full count, and with 0 messages it adds 0. Counts are added only
                // when OnSignleFileExported returns true.
                var exportCount = (int)Math.Floor(chat.MsgList.Count / 100.00);
                if (exportCount == 0)
                {
                    if (OnSignleFileExported(1, true, targetPath) == true)
                        ResultDataManager.Instance.AddSuccessCount(chat.MsgList.Count);
                    return;
                }
                for (int i = 0; i < exportCount; i++)
                {
                    if (OnSignleFileExported(i + 1, i == exportCount - 1, targetPath) == true)
                    {
                        if (i < exportCount - 1)
                            ResultDataManager.Instance.AddSuccessCount(100);
                        else
                            ResultDataManager.Instance.AddSuccessCount(chat.MsgList.Count - (i * 100));
                    }
                }
            }
        }

        public string DecryptFile(WAMedia media, string file)
        {
            // Only the base MIME type is passed on: "audio/ogg; codecs=opus" becomes "audio/ogg",
            // and a null MimeType becomes "". MediaKey must be non-null, since it is
            // Base64-encoded here. The returned path is what the page links to.
            return ChatHistoryExport.Attachment.Decrypt(media.MimeType?.Split(';')[0].Trim() ?? "", System.Convert.ToBase64String(media.MediaKey), file);
        }

        /// <summary>
        /// Makes one sub per option, in collection order. VoteCount must be an integer string,
        /// because int.Parse throws on anything else, and the exception ends the whole chat.
        /// </summary>
        private List<WhatsAppVoteSub> GetSubVote(System.Collections.ObjectModel.ObservableCollection<VoteData> voteAndroidDatas)
        {
            var sub = new List<WhatsAppVoteSub>();
            foreach (var item in voteAndroidDatas)
            {
                sub.Add(new WhatsAppVoteSub() { title = item.OptionName, count = int.Parse(item.VoteCount) });
            }
            return sub;
        }

        /// <summary>
        /// Sums the parsed VoteCount values. Options with counts "3" and "5" give 8.
        /// </summary>
        private int GetTotalCount(System.Collections.ObjectModel.ObservableCollection<VoteData> voteAndroidDatas)
        {
            int total = 0;
            foreach (var item in voteAndroidDatas)
            {
                total = total + int.Parse(item.VoteCount);
            }
            return total;
        }

        /// <summary>
        /// Builds a ChatModel list for the second template and writes it to a page named after the
        /// chat title. Any exception ends the method with no trace and possibly no file.
        /// </summary>
        private void AddSignleChat(SocialChatModel chat)
        {
            try
            {
                var html = GetHtmlData();
                if (html != null)
                {
                    var origHtml = Encoding.UTF8.GetString(html);
                    // This template also carries a style placeholder, which is filled before the
                    // data.
                    origHtml = origHtml.Replace("REPLACE_STYLE", HtmlStyle.GetHtmlStyle());
                    var newList = new List<ChatModel>();
                    foreach (var Msg in chat.MsgList)
                    {
                        // A message with children contributes only its checked children, through
                        // CreatePrintModel, and the parent itself is not added.
                        if (Msg.MesChild != null && Msg.MesChild.Any())
                        {
                            CreatePrintModel(newList, Msg);
                        }
                        else if (Msg.IsChecked.HasValue)
                        {
                            if (Msg.IsChecked.Value)
                            {
                                #region
                                ChatModel model = new ChatModel();
                                model._attachmentFileName = Msg.AttachFileName;
                                model._attachmentRealPath = Msg.AttachUri;
                                model.ThumbnailPath = Msg.DownloadedAttachment?.SavePath;
                                model.AttachmentPath = Msg.AttachUri;
                                model.ChatMessage = Msg.MsgText;
                                model.ChatTimeString = Msg.MsgDateStr;
                                // Sent messages go on the right and received ones on the left.
                                // Call and System switch to CENTER below.
                                model.ChatType = Msg.IsSend ? ChatType.RIGHT : ChatType.LEFT;
                                #region switch (singleModelMsg.MsgType)
                                switch (Msg.MsgType)
                                {
                                    case MsgTypeEnum.Call:
                                        model.ChatType = ChatType.CENTER;
                                        break;

                                    case MsgTypeEnum.Text:

                                        model.AttachmentType = AttachmentType.Text;
                                        break;

                                    case MsgTypeEnum.Gif:
                                    case MsgTypeEnum.GifRemark:
                                        model.ThumbnailPath = Msg.AttachThumbUri;
                                        model.AttachmentType = AttachmentType.Gif;
                                        break;

                                    case MsgTypeEnum.Image:
                                    case MsgTypeEnum.ImageRemark:
                                        // Images use the Gif attachment type, with the attachment
                                        // itself as the thumbnail.
                                        model.AttachmentType = AttachmentType.Gif;
                                        model.ThumbnailPath = Msg.AttachUri;
                                        break;

                                    case MsgTypeEnum.Video:
                                    case MsgTypeEnum.VideoRemark:
                                        model.AttachmentType = AttachmentType.Video;
                                        model.ThumbnailPath = Msg.AttachUri;
                                        break;

                                    case MsgTypeEnum.Audio:
                                        model.AttachmentType = AttachmentType.Audio;
                                        model.ThumbnailPath = Msg.AttachUri;
                                        break;

                                    case MsgTypeEnum.Location:
                                        model.AttachmentType = AttachmentType.Location;
                                        break;

                                    case MsgTypeEnum.Contact:
                                        model.AttachmentType = AttachmentType.VCard;
                                        // Contact and file icons point into _savePath/img, the
                                        // folder passed to ExportResource before the page is
                                        // written.
                                        model.ThumbnailPath = Path.Combine(_savePath, "img", "contact.png");
                                        break;

                                    case MsgTypeEnum.File:
                                        model.AttachmentType = AttachmentType.Attachment;
                                        model.ThumbnailPath = Path.Combine(_savePath, "img", "file.png");
                                        break;
                                    case MsgTypeEnum.System:
                                        model.ChatType = ChatType.CENTER;
                                        // System rows drop their attachment name and path.
                                        model._attachmentFileName = null;
                                        model._attachmentRealPath = null;
                                        break;
                                    case MsgTypeEnum.Document:
                                        model.AttachmentType = AttachmentType.Attachment;
                                        model.ThumbnailPath = Path.Combine(_savePath, "img", "file.png");
                                        break;
                                }
                                #endregion

                                newList.Add(model);
                                #endregion
                            }
                        }
                    }
                    ExportResource(Path.Combine(_savePath, "img"));
                    DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(List<ChatModel>));
                    var data = "";
                    using (MemoryStream stream = new MemoryStream())
                    {
                        jsonSerializer.WriteObject(stream, newList);
                        stream.Position = 0;
                        using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                        {
                            data = sr.ReadToEnd();
                        }
                    }
                    var chatJson = "";
                    // The braces are passed as format arguments, because literal braces in a
                    // format string would need escaping. The wrapper uses single quotes around
                    // keys and values.
                    chatJson = string.Format(@"{0}'chatlist':{1},'chatname':'{2}','chattype':'{3}'{4}"
                    , "{", data, chat.ChatTitle, "Message", "}");
                    origHtml = origHtml.Replace("REPLACE_DATA", chatJson);
                    // FileMode.Create replaces any file already at the path GetNewSavePath
                    // returns.
                    using (FileStream fs = new FileStream(GetNewSavePath(Path.Combine(_savePath, chat.ChatTitle), ".html"), FileMode.Create))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(origHtml);
                        fs.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds one ChatModel per checked child of Msg. A child with neither a downloaded save path
        /// nor text is skipped. Every model takes AttachmentPath from the parent's AttachUri.
        /// </summary>
        private void CreatePrintModel(List<ChatModel> newList, SocialMsgModel Msg)
        {
            foreach (var singleModelMsg in Msg.MesChild)
            {
                if (singleModelMsg.IsChecked.HasValue)
                {
                    if (singleModelMsg.IsChecked.Value)
                    {
                        if (string.IsNullOrEmpty(singleModelMsg.DownloadedAttachment?.SavePath) && string.IsNullOrEmpty(singleModelMsg.MsgText)) continue;
                        #region
                        var model = new ChatModel();
                        model._attachmentFileName = singleModelMsg.AttachFileName;
                        if (!string.IsNullOrWhiteSpace(singleModelMsg.AttachFileName))
                        {
                            // The real path is the child's AttachThumbUri combined with its file
                            // name, and it is set only when a name exists.
                            model._attachmentRealPath = Path.Combine(singleModelMsg.AttachThumbUri, singleModelMsg.AttachFileName);
                        }
                        model.ThumbnailPath = singleModelMsg.DownloadedAttachment?.SavePath;
                        model.AttachmentPath = Msg.AttachUri;
                        model.ChatMessage = singleModelMsg.MsgText;
                        model.ChatTimeString = singleModelMsg.MsgDateStr;
                        model.ChatType = singleModelMsg.IsSend ? ChatType.RIGHT : ChatType.LEFT;
                        #region switch (singleModelMsg.MsgType)
                        switch (singleModelMsg.MsgType)
                        {
                            case MsgTypeEnum.Call:
                                model.ChatType = ChatType.CENTER;
                                break;
                            case MsgTypeEnum.Text:
                                model.AttachmentType = AttachmentType.Text;
                                break;
                            case MsgTypeEnum.Gif:
                            case MsgTypeEnum.GifRemark:
                                model.AttachmentType = AttachmentType.Gif;
                                break;
                            case MsgTypeEnum.Image:
                            case MsgTypeEnum.ImageRemark:
                                model.AttachmentType = AttachmentType.Gif;
                                break;
                            case MsgTypeEnum.Video:
                            case MsgTypeEnum.VideoRemark:
                                model.AttachmentType = AttachmentType.Video;
                                // Videos show a fixed icon from the img folder in place of their
                                // downloaded file.
                                model.ThumbnailPath = Path.Combine(_savePath, "img", "file_video.png");
                                break;
                            case MsgTypeEnum.Audio:
                                model.AttachmentType = AttachmentType.Audio;
                                break;
                            case MsgTypeEnum.Location:
                                model.AttachmentType = AttachmentType.Location;
                                break;
                            case MsgTypeEnum.Contact:
                                model.AttachmentType = AttachmentType.VCard;
                                model.ThumbnailPath = Path.Combine(_savePath, "img", "contact.png");
                                break;
                            case MsgTypeEnum.File:
                                model.AttachmentType = AttachmentType.Attachment;
                                model.ThumbnailPath = Path.Combine(_savePath, "img", "file.png");
                                break;
                            case MsgTypeEnum.Document:
                                model.AttachmentType = AttachmentType.Attachment;
                                model.ThumbnailPath = Path.Combine(_savePath, "img", "file.png");
                                break;
                            case MsgTypeEnum.System:
                                model.ChatType = ChatType.CENTER;
                                model._attachmentFileName = null;
                                model._attachmentRealPath = null;
                                break;
                        }
                        #endregion
                        // Set after the switch, so Call and System rows, which assign no type,
                        // carry the default type's name.
                        model.AttachmentTypeString = model.AttachmentType.ToString();
                        newList.Add(model);
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Reads the embedded "HtmlData" template fully into a byte array. Read may return fewer
        /// bytes than asked for, so the loop runs until it returns 0. A missing resource or a read
        /// failure gives null, and the caller then writes nothing.
        /// </summary>
        private byte[] GetHtmlData()
        {
            byte[] htmlContent = null;
            try
            {
                var tempStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Service.Export.Tool.Resource.HtmlData");

                if (tempStream != null)
                {
                    using (var tempRead = new MemoryStream())
                    {
                        var buffer = new byte[1024 * 1024];
                        int len;
                        while ((len = tempStream.Read(buffer, 0, buffer.Length)) > 0)
                            tempRead.Write(buffer, 0, len);
                        htmlContent = tempRead.ToArray();
                    }
                    tempStream.Dispose();
                    tempStream.Close();
                }
            }
            catch (Exception)
            {
            }
            return htmlContent;
        }

        /// <summary>
        /// Same read loop for the "WhatsAppHtmlData" template. A failure is traced as a warning and
        /// null is returned, which makes AddSignleWhatsAppChat skip the chat.
        /// </summary>
        private byte[] GetWhatsAppHtmlData()
        {
            byte[] htmlContent = null;
            try
            {
                var tempStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Service.Export.Tool.Resource.WhatsAppHtmlData");
                if (tempStream != null)
                {
                    using (var tempRead = new MemoryStream())
                    {
                        var buffer = new byte[1024 * 1024];
                        int len;
                        while ((len = tempStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            tempRead.Write(buffer, 0, len);
                        }
                        htmlContent = tempRead.ToArray();
                    }
                    tempStream.Dispose();
                    tempStream.Close();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("get whatsapp template ex: " + ex.Message);
            }
            return htmlContent;
        }
    }
}
