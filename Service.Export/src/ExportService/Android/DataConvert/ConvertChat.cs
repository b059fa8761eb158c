/*
 * Converts chats from several sources into two targets: IMBSMSChat messages written to a phone,
 * and a single SocialDetailModel for the computer export. On the device path, SMSChatModel items
 * are rebuilt with strictly increasing dates and numbered attachment parts whose URLs carry the
 * part id, SMSChatDALModel items are copied as plain messages, and ready IMBSMSChat items pass
 * through. On the computer path, each item goes to the CreateChat overload for its type. The
 * IMBSMSChat overload also turns attachments into DownloadModel jobs in Attachments, all saved
 * under one attachment folder chosen by the first item.
 */
namespace Service.Export.ExportService.Android.DataConvert
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using DB.AndroidDataBase.Model.InfomationModel;
    using Model;
    using Utilities.FileOperation;
    using Utilities.TimeStamp;
    using Utilities.Converts;

    using Enums;
    using Model.SocailModel;
    using Utilities.Extensions;
    using Resource;
    using Project.DB.WhatsApp.Model;

    using Project.Enums.Data;
    using SqliteDAO.Model;

    /// <summary>
    /// Converts text-message chats. Attachments collects the download jobs queued while building
    /// the computer export and grows with each export call.
    /// </summary>
    internal class ConvertChat : ConvertBase
    {
        /// <summary>
        /// Each job holds the source attachment in Data, its URL and its planned SavePath. Only
        /// IMBSMSChat items in ConvertToExportToPCModel add jobs here.
        /// </summary>
        internal List<DownloadModel> Attachments = new List<DownloadModel>();
        /// <summary>
        /// Line and WhatsApp chats are skipped because they are exported only to the computer.
        /// Index carries attachment part ids across every chat in one call, so the ids stay unique.
        /// </summary>
        internal override List<object>ConvertToExportToDeviceModel(List<object>list)
        {
            // Results keep the input order. Items of any type not tested below are dropped without
            // error.
            var datas = new List<object>();
            // Starts at 1, so the first attachment in a call gets part id 1.
            var index = 1L;
            foreach (var item in list)
            {
                if (item is DB.AndroidDataBase.Model.InfomationModel.LineChatDALModel)
                    continue;

                if (item is DB.AndroidDataBase.Model.InfomationModel.WAChatDALModel)
                    continue;

                // Android DAL chats go through the overload without the index, because that
                // overload builds no attachments.
                var model = item as SMSChatDALModel;
                if (model != null)
                {
                    datas.Add(CreateMessageModel(model));
                }
                else
                {
                    var iphoneModel = item as SMSChatModel;
                    if (iphoneModel != null)
                    {
                        // Passing index by ref continues the numbering across chats, e.g. a first
                        // chat with two attachments uses ids 1 and 2 and leaves index at 3 for the
                        // next chat.
                        datas.Add(CreateMessageModel(iphoneModel, ref index));
                    }
                    else
                    {
                        // Items already in device form are added unchanged, so their attachment
                        // part ids are not renumbered.
                        var android2iphoneModel = item as IMBSMSChat;
                        if (android2iphoneModel != null)
                        {
                            datas.Add(android2iphoneModel);
                        }
                    }
                }
            }
            return datas.OfType<object>().ToList();
        }

        private Project.DB.WhatsApp.Model.WAChat CreateWhatsAppModel(DB.AndroidDataBase.Model.InfomationModel.WAChatDALModel model)
        {
            var chat = new Project.DB.WhatsApp.Model.WAChat { ChatName = model.ContactNames};
            // A null message list gives a chat with no messages instead of throwing.
            model.MsgModelList?.ForEach(p =>
            {
                var message = new WAMessage
                {
                    FromMe = p.IsFromMe == 0,
                    Text = p.MsgText,
                    MessageDate = p.MsgDate.ConvertDateTimeAuto(1970),
                    MessageType = MatchWAType( p.MessageType)
                };
                chat.Messages.Add(message);
            });
            return chat;
        }

        /// <summary>
        /// Maps numeric WhatsApp type codes; any code not listed, such as 6, falls back to Text.
        /// </summary>
        private MessageType MatchWAType(int code)
        {
            var type = MessageType.Text;

            switch (code)
            {
                case 0:
                    type = MessageType.Text;
                    break;
                case 1:
                    type = MessageType.Image;
                    break;
                case 2:
                    type = MessageType.Video;
                    break;
                case 3:
                    type = MessageType.Audio;
                    break;
                case 4:
                    type = MessageType.Location;
                    break;
                case 5:
                    type = MessageType.Contact;
                    break;
                case 9:
                    type = MessageType.File;
                    break;
                case 13:
                    type = MessageType.Gif;
                    break;
            }
            return type;
        }

        private IMBSMSChat CreateMessageModel(DB.AndroidDataBase.Model.InfomationModel.SMSChatDALModel model)
        {
            // CLastName receives the chat's SmsText as the snippet.
            var msg = new IMBSMSChat { CName = model.Address ?? "",CLastName=model.SmsText ?? "" };
            // Messages are copied in list order with SmsType passed through as MKindType; dates
            // are not adjusted and no attachments are built.
            model?.MessageList.ForEach(p =>
            {
                var iMBSMS = new IMBSMSChat.Types.Message
                {
                    MName = p.SmsText,
                    MDate = p.Date,
                    MKindType = p.SmsType
                };
                msg.SmsMessage.Add(iMBSMS);
            });
            return msg;
        }

        /// <summary>
        /// Index is the next free attachment part id. It is advanced by one for each attachment and
        /// written back, so the caller's next chat continues the sequence.
        /// </summary>
        private IMBSMSChat CreateMessageModel(SqliteDAO.Model.SMSChatModel model,ref long index)
        {
            // A local copy is needed because a ref parameter cannot be used inside the ForEach
            // lambda below; the value is copied back to index at the end.
            long nextPartId = index;
            // CLastName takes the last message in source order, before the sort below, so it need
            // not be the latest by date. CMessageCount counts every message, including ones
            // without text.
            var msg = new IMBSMSChat
            {
                CDate = model.LastMsgDate,
                CMessageCount = model.MsgModelList.Count,
                CLastName = model.MsgModelList.LastOrDefault()?.MsgText ?? "",
                CType = model.ChatStyle,
                CName = model.ContactName ?? "",
                CId = model.RowId
            };
            // Only one ChatPhone entry is added, named after the contact, with no number set.
            msg.ChatPhone.Add(new IMBSMSChat.Types.ChatPhone() { PhoneName = model.ContactName ?? "" });
            // Sorting and then bumping equal or earlier dates by 1 makes the dates strictly
            // increasing, e.g. 5,5,5 becomes 5,6,7. The MsgDate values on the source items are
            // changed.
            var list = model.MsgModelList.OrderBy(p => p.MsgDate).ToList();
            // Starting at 0 also lifts dates of zero or below to 1, e.g. a date of -3 is raised
            // step by step to 1.
            long lastDate = 0;
            foreach (var item in list)
            {
                while (item.MsgDate <= lastDate)
                {
                    item.MsgDate += 1;
                }
                lastDate = item.MsgDate;
            }
            // Messages are added in the sorted order, so their device order follows the adjusted
            // dates.
            list.ForEach(ct =>
            {
                var iMBSMS = new IMBSMSChat.Types.Message
                {
                    MChatId = msg.CId,
                    MId = ct.RowId,
                    MDate = (long)TimeStampConverter.ConvertHightToLowTime(ct.MsgDate),
                    MName = ct.MsgText == null ? "" : ct.MsgText.Replace("￼", ""),
                    MType = ct.IsAttachments ? 1 : 0,
                    MSubName = ct.Subject ?? ""
                };
                // Every message in the chat gets the same address, taken from the chat's
                // ChatIdentifier rather than from the message.
                var address = new IMBSMSChat.Types.Message.Types.Address
                {
                    ACharset = 106,
                    ANumber = model.ChatIdentifier ?? ""
                };
                iMBSMS.Address.Add(address);
                // Own messages get kind 2 when sent and 3 when not, e.g. IsFromMe 1 with IsSent 0
                // gives 3; others get kind 1 and Read. CreateChat later treats only kind 2 as
                // sent.
                if (ct.IsFromMe == 1)
                {
                    iMBSMS.StateValue = IMBSMSChat.Types.Message.Types.Control.MyselfUnRead;
                    if (ct.IsSent == 1)
                    {
                        iMBSMS.MKindType = 2;
                    }
                    else
                    {
                        iMBSMS.MKindType = 3;
                    }
                }
                else
                {
                    iMBSMS.StateValue = IMBSMSChat.Types.Message.Types.Control.Read;
                    iMBSMS.MKindType = 1;
                }

                if (ct.IsAttachments)
                {
                    // A message that is flagged as having attachments but has an empty list is
                    // reported as plain text.
                    iMBSMS.MType = ct.AttachmentList.Count > 0 ? 1 : 0;
                    ct.AttachmentList.ForEach(att =>
                    {
                        // The part id is also written back onto the source attachment, so the URL
                        // and later downloads use the same number.
                        att.APartId = nextPartId++;
                        // ACid keeps the file extension and ACl drops it. Path.GetFileName returns
                        // null for a null name, which the ?? turns into an empty string.
                        var attachment = new IMBSMSChat.Types.Message.Types.Attachment
                        {
                            ACt = string.IsNullOrEmpty(att.MimeType) ? "" : att.MimeType,
                            ACid = Path.GetFileName(att.FileName) ?? "",
                            ACl = Path.GetFileNameWithoutExtension(att.FileName) ?? "",
                            APartId = att.APartId,
                            StateValue = IMBSMSChat.Types.Message.Types.Attachment.Types.Control.UnDownloaded,
                        };

                        // The computer export later uses this URL as the DownloadUrl, so it must
                        // stay in step with APartId.
                        attachment.AUrl = $"/getMessageAttachment?partId={attachment.APartId}";
                        // vCard parts are relabelled text/x-vcard and given a .vcf name so the
                        // receiving side reads them as contact cards.
                        if (attachment.ACt == "text/vcard")
                        {
                            attachment.ACt = "text/x-vcard";
                            attachment.ACid = $"{attachment.ACid}.vcf";
                            attachment.ACharset = 106;
                        }
                        iMBSMS.Attachment.Add(attachment);
                    });
                }
                msg.SmsMessage.Add(iMBSMS);
            });
            // Writes back the next free id, e.g. after ids 3 and 4 were used index becomes 5.
            index = nextPartId;
            return msg;
        }

        /// <summary>
        /// Every chat goes into one SocialDetailModel, so exactly one EMessageModel is returned
        /// even for empty input.
        /// </summary>
        internal override List<object> ConvertToExportToPCModel(List<object> list)
        {
            var models = new List<EMessageModel>();
            var socailData = new SocialDetailModel();
            // The single EMessageModel is added before the loop, and chats are then added to its
            // shared socailData.
            models.Add(new EMessageModel { SocialData = socailData });
            // The folder stays null until the first matching item, so empty input creates no
            // directory.
            string sp = null;
            foreach (var item in list)
            {
                var model = item as IMBSMSChat;
                if (model != null)
                {
                    // The attachment folder is chosen from the first item's category and then
                    // reused for every later item, even items of another category.
                    if (string.IsNullOrEmpty(sp))
                    {
                        // Directory.CreateDirectory does nothing when the folder already exists.
                        sp = Path.Combine(ExportBase.GetExportPath(DataCategory.SMS), "Attachment");
                        Directory.CreateDirectory(sp);
                    }
                    // Only this branch queues attachment downloads into Attachments; the other
                    // sources add text only.
                    socailData.ChatCollection.Add(this.CreateChat(model, sp));
                    continue;
                }

                // Line chats use the Line export folder only when they come first.
                var lineModel = item as DB.AndroidDataBase.Model.InfomationModel.LineChatDALModel;
                if (lineModel != null)
                {
                    if (string.IsNullOrEmpty(sp))
                    {
                        sp = Path.Combine(ExportBase.GetExportPath(DataCategory.Line), "Attachment");
                        Directory.CreateDirectory(sp);
                    }
                    socailData.ChatCollection.Add(this.CreateChat(lineModel, sp));
                    continue;
                }

                // WhatsApp chats are handled in the same way, with the WhatsApp folder used only
                // when no folder has been chosen yet.
                var waModel = item as DB.AndroidDataBase.Model.InfomationModel.WAChatDALModel;
                if (waModel != null)
                {
                    if (string.IsNullOrEmpty(sp))
                    {
                        sp = Path.Combine(ExportBase.GetExportPath(DataCategory.WhatsApp), "Attachment");
                        Directory.CreateDirectory(sp);
                    }
                    socailData.ChatCollection.Add(this.CreateChat(waModel, sp));
                    continue;
                }

                // Android SMS chats are matched last; unmatched types are skipped without error.
                var androidModel = item as DB.AndroidDataBase.Model.InfomationModel.SMSChatDALModel;
                if (androidModel != null)
                {
                    if (string.IsNullOrEmpty(sp))
                    {
                        sp = Path.Combine(ExportBase.GetExportPath(DataCategory.SMS), "Attachment");
                        Directory.CreateDirectory(sp);
                    }
                    socailData.ChatCollection.Add(this.CreateChat(androidModel, sp));
                }
            }
            return models.OfType<object>().ToList();
        }

        private SocialChatModel CreateChat(IMBSMSChat smsChat, string sp)
        {
            // CType 1 marks a group chat, which matches the ChatStyle value copied into CType on
            // the device path.
            var chat = new SocialChatModel
            {
                ChatTitle = smsChat.CName,
                IsGroup = smsChat.CType == 1,
                Snippet = smsChat.CLastName
            };
            // Starting from MinValue ensures the first message always shows its date.
            var lastTime = DateTime.MinValue;
            smsChat.SmsMessage.ToList().ForEach(p =>
            {
                // Only kind 2 counts as sent, so unsent own messages (kind 3) and received ones
                // (kind 1) both show as not sent.
                var msg = new SocialMsgModel
                {
                    IsSend = p.MKindType == 2,
                    MsgSendDate = p.MDate,
                    MsgDatetime = p.MDate.ConvertDateTimeAuto(1970),
                    MsgDateStr = p.MDate.ConvertDateTimeAuto(1970).ToString("MM-dd-yyyy HH:mm:ss"),
                    MsgText = p.MName
                };
                // A date header is shown only when more than 60 seconds have passed since the
                // previous message.
                msg.IsShowDate = (msg.MsgDatetime - lastTime).TotalSeconds > 60;
                // The gap is measured from the previous message, not the last shown header, e.g.
                // messages at 0, 50 and 100 seconds show a header only on the first.
                lastTime = msg.MsgDatetime;  
                if (p.Attachment.Count == 0)
                {
                    msg.MsgType = MsgTypeEnum.Text;
                }
                else
                {
                    // The parent's MsgType is set by each attachment in turn, so the last
                    // non-application attachment decides it.
                    var defaultExtension = "";
                    msg.MesChild = new List<SocialMsgModel>();
                    p.Attachment.ToList().ForEach(att =>
                    {
                        // Null attachments are skipped and queue no download.
                        if (att != null)
                        {
                            // One DownloadModel is shared by the child entry and the queued job,
                            // so both see the same download object.
                            var download = new DownloadModel();
                            // Reset for each attachment so an extension from an earlier attachment
                            // is not reused.
                            defaultExtension = "";
                            // Matching is by substring, so "image/gif" takes the image branch and
                            // is then changed to Gif further down.
                            if (att.ACt.Contains("image/"))
                            {
                                msg.MesChild.Add(new SocialMsgModel
                                {
                                    DownloadedAttachment = download,
                                    AttachThumbUri = sp,
                                    AttachFileName = att.APartName,
                                    MsgType = MsgTypeEnum.Image,
                                    MsgDateStr = msg.MsgDateStr,
                                    AttachUri = att.AUrl
                                });
                                msg.MsgType = MsgTypeEnum.Image;
                                defaultExtension = ".png";
                            }
                            else if (att.ACt.Contains("audio/"))
                            {
                                msg.MesChild.Add(new SocialMsgModel
                                {
                                    DownloadedAttachment = download,
                                    AttachThumbUri = sp,
                                    AttachFileName = att.APartName,
                                    MsgDateStr = msg.MsgDateStr,
                                    MsgType = MsgTypeEnum.Audio,
                                    AttachUri = att.AUrl
                                });
                                msg.MsgType = MsgTypeEnum.Audio;
                                defaultExtension = ".mp3";
                            }
                            else if (att.ACt.Contains("video/"))
                            {
                                // Video children get no AttachFileName, unlike image and audio
                                // children.
                                msg.MesChild.Add(new SocialMsgModel
                                {
                                    DownloadedAttachment = download,
                                    AttachThumbUri = sp,
                                    MsgDateStr = msg.MsgDateStr,
                                    MsgType = MsgTypeEnum.Video,
                                    AttachUri = att.AUrl
                                });
                                msg.MsgType = MsgTypeEnum.Video;
                                defaultExtension = ".mp4";
                            }
                            else if (!att.ACt.Contains("application/"))
                            {
                                msg.MesChild.Add(new SocialMsgModel
                                {
                                    DownloadedAttachment = download,
                                    AttachThumbUri = sp,
                                    MsgDateStr = msg.MsgDateStr,
                                    MsgType = MsgTypeEnum.Text,
                                    MsgText = att.AText
                                });
                                msg.MsgType = MsgTypeEnum.File;
                            }
                            // Uses APartName when it is set and ACl otherwise. Throws if both are
                            // null.
                            var filename = string.IsNullOrEmpty(att.APartName) ? att.ACl : att.APartName;
                            // The save path uses the name chosen above, made into an available
                            // file name inside sp.
                            var savePath = Path.Combine(sp, filename.GetAvailableFileName());
                            // This also matches types already handled as images, so a GIF ends
                            // with parent type Gif and extension .gif.
                            if (att.ACt.Contains("/gif"))
                            {
                                msg.MsgType = MsgTypeEnum.Gif;
                                defaultExtension = ".gif";
                                // The GIF path comes from this attachment's ACl.
                                savePath = Path.Combine(sp, att.ACl.GetAvailableFileName());
                            }
                            // APartName is replaced with ACl after use, so a second export of the
                            // same chat names the file by ACl.
                            att.APartName = att.ACl;
                            // A default extension is added only when the name has none. Text and
                            // application types have none.
                            if (string.IsNullOrEmpty(Path.GetExtension(savePath)))
                            {
                                savePath += defaultExtension;
                            }
                            // FileName keeps the name chosen before APartName was overwritten, so
                            // for a GIF it can differ from the name in SavePath.
                            download.Category = DataCategory.Messages;
                            download.DownloadUrl = att.AUrl;
                            download.FileName = filename;
                            // Data holds the attachment itself, whose APartId and URL identify the
                            // part to fetch.
                            download.Data = att;
                            download.SavePath = savePath;
                            Attachments.Add(download);
                            // With several attachments, the parent keeps only the last one's path
                            // and type.
                            msg.AttachUri = savePath;
                        }
                    });
                }
                // The message is added even when all its attachments were null, leaving an empty
                // MesChild list.
                chat.MsgList.Add(msg);
            });
            return chat;
        }

        /// <summary>
        /// Line messages keep their date string as it is, so no send time or date header is set.
        /// Unknown type codes become File.
        /// </summary>
        private SocialChatModel CreateChat(DB.AndroidDataBase.Model.InfomationModel.LineChatDALModel lineChat, string sp)
        {
            // The Line snippet is the chat's LastMsgText, not text taken from its messages.
            var chat = new SocialChatModel
            {
                ChatTitle = lineChat.ContactNames,
                Snippet = lineChat.LastMsgText
            };
            // A null message list gives a chat with no messages.
            lineChat.MsgModelList?.ForEach(p =>
            {
                var msg = new SocialMsgModel
                {

                  MsgDateStr = p.MsgDate,
                    MsgText = p.MsgText
                };
                // Code 2 is not listed, so it becomes File here.
                switch (p.MsgType)
                {
                    case 0:
                        msg.MsgType = MsgTypeEnum.Text;
                        break;
                    case 1:
                    case 7:
                        msg.MsgType = MsgTypeEnum.Image;
                        break;
                    case 3:
                        msg.MsgType = MsgTypeEnum.Audio;
                        break;
                    default:
                        msg.MsgType = MsgTypeEnum.File;
                        break;
                }
                chat.MsgList.Add(msg);
            });
            return chat;
        }

        private SocialChatModel CreateChat(DB.AndroidDataBase.Model.InfomationModel.WAChatDALModel waChat, string sp)
        {
            // The title and snippet come straight from the chat fields, with no fallback name.
            var chat = new SocialChatModel
            {
                ChatTitle = waChat.ContactNames,
                Snippet = waChat.LastMsgText
            };
            // Throws if MsgModelList is null, unlike the Line handler.
            waChat.MsgModelList.ForEach(p =>
            {
                var msg = new SocialMsgModel
                {
                    MsgSendDate = p.MsgDate,
                    MsgDatetime =p.MsgDate.ConvertDateTimeAuto(1970),
                    MsgDateStr =p.MsgDate.ConvertDateTimeAuto(1970).ToString("MM-dd-yyyy HH:mm:ss"),
                    MsgText = p.MsgText
                };
                // These codes do not match the ones in MatchWAType; for example, 2 is Audio here
                // but Video there.
                switch (p.MsgType)
                {
                    case 0:
                        msg.MsgType = MsgTypeEnum.Text;
                        break;
                    case 1:
                    case 7:
                        msg.MsgType = MsgTypeEnum.Image;
                        break;
                    case 2:
                        msg.MsgType = MsgTypeEnum.Audio;
                        break;
                    case 3:
                        msg.MsgType = MsgTypeEnum.Video;
                        break;
                    case 4:
                        msg.MsgType = MsgTypeEnum.Contact;
                        break;
                    case 5:
                        msg.MsgType = MsgTypeEnum.Location;
                        break;
                    default:
                        msg.MsgType = MsgTypeEnum.File;
                        break;
                }
                chat.MsgList.Add(msg);
            });
            return chat;
        }

        private SocialChatModel CreateChat(SMSChatDALModel smsChat, string sp)
        {
            // The title is chosen by GetAvailableName from the Address and the PartMId as text, in
            // that order.
            var chat = new SocialChatModel
            {
                ChatTitle = GetAvailableName(new string[] { smsChat.Address, smsChat.PartMId.ToString() }),
                Snippet = smsChat.SmsText
            };
            // Throws if MessageList is null, unlike the Line handler. Messages keep list order and
            // are not sorted.
            smsChat.MessageList.ForEach(p =>
            {
                // Every SMS message from this source is exported as plain text, and attachments
                // are not queued.
                var msg = new SocialMsgModel
                {
                    MsgSendDate = p.Date,
                    MsgDatetime = p.Date.ConvertDateTimeAuto(1970),
                    MsgDateStr = p.Date.ConvertDateTimeAuto(1970).ToString("MM-dd-yyyy HH:mm:ss"),
                    MsgText = p.SmsText,
                    MsgType = MsgTypeEnum.Text
                };
                chat.MsgList.Add(msg);
            });
            return chat;
        }
    }
}
