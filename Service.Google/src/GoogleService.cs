using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using calriVio.Service.WhatsApp.Merge;
using Project.DB.WhatsApp.Model;
using Service.Export.Model.SocailModel;

namespace Service.Google
{
    /// <summary>
    /// Reads an Android WhatsApp backup (the folder layout WhatsAppBackupNameConfig names) through
    /// FromAndroid2022 into the chat and call models.
    /// </summary>
    public class GoogleService : IGoogle
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm";

        public SocialDetailModel GetAndroidWhatsAppData(string backupPath, bool isAnalysisDeleteData)
        {
            try
            {
                FromAndroid2022 fromAndroid = new FromAndroid2022(backupPath, isAnalysisDeleteData);
                SocialDetailModel detailModel = new SocialDetailModel();
                List<WAChat> chats = fromAndroid.GetWAChats();
                detailModel.ChatCollection.AddRange(chats.Select(CreateChat));
                // Calls are grouped per contact, titled with the name of the chat with that
                // contact when there is one, else with the number.
                foreach (var group in fromAndroid.GetWACalls().GroupBy(c => c.JidString))
                {
                    SocialCallGroupModel callGroup = new SocialCallGroupModel();
                    callGroup.CallTitle = chats.FirstOrDefault(c => c.ChatAccount == group.Key)?.ChatName ?? group.First().PhoneNumber;
                    callGroup.CallList.AddRange(group.Select(call => new SocialCallModel()
                    {
                        CallType = call.IsIncoming ? MsgTypeEnum.CallType_IN : MsgTypeEnum.CallType_OUT,
                        PhoneNumber = call.PhoneNumber,
                        DatetimeStr = DateTimeOffset.FromUnixTimeMilliseconds((long)call.CallDate).LocalDateTime.ToString(DateFormat),
                        Duration = call.Duration,
                        OriginalData = call
                    }));
                    detailModel.CallCollection.Add(callGroup);
                }
                return detailModel;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("GetAndroidWhatsAppData " + backupPath + ": " + ex);
                return null;
            }
        }

        private SocialChatModel CreateChat(WAChat chat)
        {
            SocialChatModel chatModel = new SocialChatModel()
            {
                ChatTitle = chat.ChatName,
                Account = chat.ChatAccount,
                IsGroup = chat.IsGroup,
                IsDeletedData = chat.IsDeleted,
                DateTimeStr = chat.LastMsgDate.ToString(DateFormat),
                IconBytes = chat.ChatIconBytes,
                Snippet = chat.Messages.LastOrDefault()?.Text,
                OriginalData = chat
            };
            chatModel.MsgList.AddRange(chat.Messages.Select(CreateMessage));
            return chatModel;
        }

        private SocialMsgModel CreateMessage(WAMessage message)
        {
            SocialMsgModel msgModel = new SocialMsgModel()
            {
                MsgText = message.Text,
                MsgType = GetMsgType(message.MessageType),
                IsDeletedData = message.IsDeleted,
                MsgStatus = message.Status,
                IsSend = message.FromMe,
                MsgDatetime = message.MessageDate,
                MsgDateStr = message.MessageDate.ToString(DateFormat),
                FromAccountName = message.FromAccountName,
                Media = message.Media,
                Duration = message.Media == null ? 0 : message.Media.MediaDuration,
                Link = message.Link,
                MsgThumbnailBytes = message.ThumbnailAndroidData?.thumbnail ?? message.Link?.ThumbData,
                IconBytes = message.ContactIconBytes,
                OriginalData = message
            };
            if (message.VoteAndroidData != null && message.VoteAndroidData.Count > 0)
            {
                msgModel.VoteAndroidDatas = new ObservableCollection<VoteData>(message.VoteAndroidData.Select(o => new VoteData() { OptionName = o.option_name, VoteCount = o.vote_total.GetValueOrDefault().ToString() }));
            }
            // A media file kept in the backup is the message's attachment.
            if (!string.IsNullOrEmpty(message.Media?.MediaLocalPath))
            {
                msgModel.AttachFileName = message.Media.MediaName ?? Path.GetFileName(message.Media.MediaLocalPath);
                msgModel.AttachUri = message.Media.MediaLocalPath;
            }
            return msgModel;
        }

        /// <summary>
        /// The message kind of the merged backup as the chat models name it; a kind they have no
        /// name for is UNKNOW.
        /// </summary>
        private static MsgTypeEnum GetMsgType(MessageType messageType)
        {
            switch (messageType)
            {
                case MessageType.Text:
                    return MsgTypeEnum.Text;
                case MessageType.URLText:
                case MessageType.Link:
                    return MsgTypeEnum.Link;
                case MessageType.Image:
                case MessageType.Photo:
                    return MsgTypeEnum.Image;
                // Code 13 of the message table is a GIF.
                case MessageType.Media:
                case MessageType.Gif:
                    return MsgTypeEnum.Gif;
                case MessageType.Video:
                    return MsgTypeEnum.Video;
                case MessageType.Audio:
                case MessageType.Voice:
                    return MsgTypeEnum.Audio;
                case MessageType.VCard:
                case MessageType.Contact:
                    return MsgTypeEnum.Contact;
                case MessageType.VCardPlural:
                case MessageType.Contacts:
                    return MsgTypeEnum.Contacts;
                case MessageType.Location:
                    return MsgTypeEnum.Location;
                case MessageType.Live:
                case MessageType.RealTimeLocation:
                    return MsgTypeEnum.LiveLocationStart;
                case MessageType.Document:
                case MessageType.File:
                    return MsgTypeEnum.Document;
                case MessageType.Poll:
                case MessageType.Vote:
                    return MsgTypeEnum.Vote;
                case MessageType.System:
                case MessageType.Group:
                    return MsgTypeEnum.System;
                case MessageType.Missed:
                    return MsgTypeEnum.Call;
                default:
                    return MsgTypeEnum.UNKNOW;
            }
        }
    }
}
