/*
 * Turns an Android backup's message database into WAChat, WAMessage, WAMedia and WACall models,
 * and can merge in rows recovered as deleted. The constructor clears the backup's temp folder and
 * copies the message database with its -wal and -shm files into it. When asked to, it also runs an
 * external Java jar that writes recovered rows as CSV files into a fresh application-cache folder,
 * then opens the copy and reads the owner's account from an account XML file. GetWAChats loads
 * every table into fields, merges recovered rows through CreateObject and AnalysisText, and builds
 * a jid row-id map. It then builds messages, group data and an icon for each chat while raising
 * ConvertUniversalProgress. GetWAMessage and the group helpers read those fields, so they only
 * work after GetWAChats has loaded them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Project.DB.WhatsApp;
using calriVio.Service.WhatsApp;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Model;
using Model = Project.DB.WhatsApp.Model;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Utilities.AppTool;
using SqlSugar;
using Thought.vCards;
using Utilities.FileOperation;

namespace calriVio.Service.WhatsApp.Merge
{
    /// <summary>
    /// Holds one backup's database handles and the tables loaded from it. Each GetWAChats call
    /// reloads every cached list, and the constructor already touches the file system (deletes the
    /// temp folder, copies databases, may run the jar).
    /// </summary>
    public class FromAndroid2022
    {
        /// <summary>
        /// Root folder of the backup; databases, the chat icon folder, the "WhatsApp" media source
        /// folder and the "Media" target folder are all resolved under it.
        /// </summary>
        string _backupPath;

        /// <summary>
        /// "&lt;backup&gt;/temp"; it is deleted in the constructor and then refilled by
        /// ExportDeleteData with a GUID subfolder that holds the database copy.
        /// </summary>
        string cachePath;

        /// <summary>
        /// Controls whether ExportDeleteData runs the recovery jar and whether AnalysisDeleteChat
        /// merges rows. When false the jar never writes into the fresh CSV folder, so
        /// AnalysisDeleteCallLog also finds nothing.
        /// </summary>
        bool _isAnalysisDeleteData;

        /// <summary>
        /// Assigned in ExportDeleteData on the cached copy of the message database, not on the
        /// backup's own file.
        /// </summary>
        Project.DB.WhatsApp.AndroidWhatsApp2022Db _whatsAppDb;
        /// <summary>
        /// Contacts database; its wa_contacts rows supply display names for chats and group
        /// senders.
        /// </summary>
        AndroidWADb _WADb;

        /// <summary>
        /// Maps a jid row _id to its raw_string. It is built in GetWAChats after recovered jids are
        /// merged, so senders and members on recovered rows resolve too.
        /// </summary>
        Dictionary<int, string> _jidDicts;

        /// <summary>
        /// Live chat and jid rows, with recovered rows appended by AnalysisDeleteChat when recovery
        /// is on.
        /// </summary>
        List<chat> dbChats;
        List<jid> dbJids;
        List<message_link> walinks;
        List<message_text> waMessageText;
        List<message_thumbnail> waMessageThumbnail;
        List<message_media> waMessageMedia;
        List<message_location> waMessageLocation;
        List<message_vcard> waMessageVCard;
        /// <summary>
        /// Rows of the newer per-chat message table; when this list is empty, GetWAMessage switches
        /// to the legacy waOldMessage rows instead.
        /// </summary>
        List<message> waMessages;
        /// <summary>
        /// Rows of the legacy message table, matched to chats by key_remote_jid text rather than by
        /// chat row id.
        /// </summary>
        List<messages> waOldMessage;
        List<wa_contacts> wa_Contacts;
        List<Project.DB.WhatsApp.AndroidEntity.message_poll_option> message_Poll_Options;
        List<frequent> _AndroidFrequentList;
        List<frequents> _AndroidFrequentsList;
        List<group_participants> _AndroidGroupParticipants;
        /// <summary>
        /// Loaded from the database on the first GetAccountForKeyId call and reused for every later
        /// lookup.
        /// </summary>
        List<Project.DB.WhatsApp.AndroidEntity.receipts> receipts;

        /// <summary>
        /// Raised with a percentage and a label: the chat account after each chat, or the media
        /// name or text after each message.
        /// </summary>
        public event Action<double, string> ConvertUniversalProgress;

        /// <summary>
        /// Same as the two-argument constructor with deleted-data recovery turned off.
        /// </summary>
        public FromAndroid2022(string backupPath) : this(backupPath, false) { }

        /// <summary>
        /// Own account jid; messages from the newer table use it as the From account for sent
        /// messages and the To account for received ones.
        /// </summary>
        string myAccount = "";

        /// <summary>
        /// The order matters: cachePath is set and emptied before ExportDeleteData copies the
        /// database into it. ExportDeleteData also sets outputDeletePath, which every later
        /// CreateObject call reads.
        /// </summary>
        public FromAndroid2022(string backupPath, bool anslysisDeleteData)
        {
            _backupPath = backupPath;
            cachePath = Path.Combine(_backupPath, "temp");
            // Clears files left by an earlier conversion so the copies below start from an empty
            // folder.
            DirectoryTool.DeleteFolder(cachePath);
            _isAnalysisDeleteData = anslysisDeleteData;

            // Copies the database, optionally runs recovery, and opens _whatsAppDb; everything
            // after it relies on that handle.
            ExportDeleteData();

            _WADb = new AndroidWADb(WhatsAppBackupNameConfig.GetDataBaseFullPath(_backupPath, WhatsAppDataBaseType.Contact));

            var accountPath = WhatsAppBackupNameConfig.GetDataBaseFullPath(_backupPath, WhatsAppDataBaseType.Account);
            var accountXml = "";
            // A missing account file leaves accountXml empty, so the regex below fails and the
            // fallback account is used.
            if (new FileInfo(accountPath).Exists)
            {
                accountXml = File.ReadAllText(accountPath);
            }
            var match = Regex.Match(accountXml, "<string name=\"registration_jid\">(.*?)</string>");
            if (match.Success)
            {
                myAccount = match.Groups[1].Value + "@s.whatsapp.net";
            }
            else
            {
                // Fallback keeps myAccount non-empty, so From and To on newer-table messages are
                // never null.
                myAccount = "00000000@s.whatsapp.net";
            }
        }
        /// <summary>
        /// Returns the live call rows plus recovered call rows whose call_id is not already live.
        /// </summary>
        public List<WACall> GetWACalls()
        {
            List<WACall> calls = new List<WACall>();
            if (_whatsAppDb != null)
            {
                calls = _whatsAppDb.GetCalls();
            }

            var deleteCalllogs = AnalysisDeleteCallLog();
            // ToDictionary needs distinct call_id values among live calls; a repeated id throws
            // ArgumentException.
            var liveCallsById = calls.ToDictionary(p => p.call_id);
            // A call found both live and in the recovered CSV keeps only its live copy;
            // recovered-only calls are appended after all live ones.
            foreach (var deletedCall in deleteCalllogs)
            {
                if (!liveCallsById.ContainsKey(deletedCall.call_id))
                {
                    calls.Add(deletedCall);
                }
            }

            return calls;
        }

        /// <summary>
        /// Loads every table into the fields, merges recovered rows, then builds one WAChat per
        /// usable chat row. It drops chats with no messages and reports progress after each chat.
        /// </summary>
        public List<WAChat> GetWAChats()
        {
            // The null coalescing gives the later FindAll, FirstOrDefault and ToDictionary calls
            // an empty list instead of null.
            _AndroidGroupParticipants = _whatsAppDb.GetGroup_Participants() ?? new List<group_participants>();
            _AndroidFrequentList = _whatsAppDb.GetFrequent() ?? new List<frequent>();
            _AndroidFrequentsList = _whatsAppDb.GetFrequents() ?? new List<frequents>();
            wa_Contacts = _WADb.GetWa_Contacts() ?? new List<wa_contacts>();
            waMessages = _whatsAppDb.GetMessage() ?? new List<message>();
            waOldMessage = _whatsAppDb.GetMessages() ?? new List<messages>();
            walinks = _whatsAppDb.GetMessage_Links() ?? new List<message_link>();
            waMessageText = _whatsAppDb.GetMessage_Texts() ?? new List<message_text>();
            waMessageThumbnail = _whatsAppDb.GetMessage_Thumbnails() ?? new List<message_thumbnail>();
            waMessageMedia = _whatsAppDb.GetMessage_Medias() ?? new List<message_media>();
            waMessageLocation = _whatsAppDb.GetMessage_Locations() ?? new List<message_location>();
            waMessageVCard = _whatsAppDb.GetMessage_Vcards() ?? new List<message_vcard>();
            message_Poll_Options = _whatsAppDb.GetMessagePollOptions() ?? new List<Project.DB.WhatsApp.AndroidEntity.message_poll_option>();

            dbChats = _whatsAppDb.GetChats();
            dbJids = _whatsAppDb.GetJids();

            // A recovery failure is logged and conversion goes on. Tables merged before the
            // exception stay merged, because AnalysisDeleteChat changes the lists one at a time.
            try
            {
                AnalysisDeleteChat();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(String.Format("analysis delete data ex:{0}", ex));
            }

            Trace.TraceInformation("====now get WhatsApp");
            List<WAChat> chats = new List<WAChat>();

            // Built after the merge so recovered jids resolve. Add would throw on a repeated _id,
            // and the merge avoids that by only adding ids not already present.
            _jidDicts = new Dictionary<int, string>();
            foreach (var jd in dbJids)
            {
                _jidDicts.Add(jd._id, jd.raw_string);
            }

            Trace.TraceInformation(string.Format("====get chat List,count:[{0}]", dbChats.Count));
            double currentprogress = 0;
            dbChats.ForEach(dbChat =>
            {
                // Chats whose jid row is unknown are skipped before the progress counter moves.
                if (!_jidDicts.ContainsKey(dbChat.jid_row_id.Value))
                {
                    return;
                }
                var key_remote_jid = _jidDicts[dbChat.jid_row_id.Value];

                // Temp and broadcast jids are not chats and are skipped, also without counting
                // progress.
                if (key_remote_jid.EndsWith("@temp") || key_remote_jid.EndsWith("@broadcast"))
                {
                    return;
                }

                // The numerator counts only chats that get this far, but the denominator is every
                // chat row. With 10 chats of which 2 are skipped, the last report is 8/10*100 =
                // 80.
                var totalprogress = (++currentprogress / dbChats.Count) * 100;
                WAChat chat = new WAChat();
                chat.IsDeleted = dbChat.IsDeleteData;
                chat.ChatAccount = key_remote_jid;
                chat.ChatName = dbChat.subject;
                if (chat.ChatName == null)
                {
                    chat.ChatName = wa_Contacts.FirstOrDefault(contact => key_remote_jid.Equals(contact.jid))?.display_name;
                }
                if (chat.ChatName == null)
                {
                    chat.ChatName = chat.ChatAccount.Split('@')[0];
                }
                // Only a stored value of exactly 1 marks the chat archived; null or any other
                // value means not archived.
                chat.Archived = dbChat.archived.HasValue ? dbChat.archived.Value == 1 : false;



                // The creation time prefers created_timestamp, then sort_timestamp, then 0, which
                // GetDateTime turns into the current time.
                if (dbChat.created_timestamp.HasValue)
                {
                    chat.CreateTime = GetDateTime(dbChat.created_timestamp.Value);
                }
                else if (dbChat.sort_timestamp.HasValue)
                {
                    chat.CreateTime = GetDateTime(dbChat.sort_timestamp.Value);
                }
                else
                {
                    chat.CreateTime = GetDateTime(0);
                }
                chat.AndroidChat = dbChat;
                // First cannot fail here, because the ContainsKey check above used a map built
                // from these same dbJids rows.
                chat.AndroidJid = dbJids.First(jid => jid._id == dbChat.jid_row_id);
                chat.AndroidFrequent = _AndroidFrequentList.FindAll(f => f.jid_row_id == chat.AndroidJid._id);
                chat.AndroidFrequents = _AndroidFrequentsList.FindAll(f => f.jid == key_remote_jid);
                // LastMsgDate starts at the creation time; GetWAMessage replaces it with the
                // newest message date when it returns any messages.
                chat.GroupInfo = GetGroupInfo(chat);
                chat.LastMsgDate = chat.CreateTime;

                chat.Messages = GetWAMessage(dbChat._id, chat, totalprogress);
                // Participant rows are matched by the group jid text; GetGroupMembers below reads
                // participants from the database again rather than from this list.
                chat.AndroidGroupParticipants = _AndroidGroupParticipants.FindAll(g => g.gjid == chat.AndroidJid.raw_string);
                chat.GroupMembers = GetGroupMembers(chat);
                chat.GroupMembersChange = GetGroupMembersChange(chat);

                chat.ChatIconBytes = GetChatIcon(key_remote_jid);

                // Chats with no messages are left out, but progress is still reported for them.
                if (chat.Messages.Count != 0)
                {
                    chats.Add(chat);
                }

                ConvertUniversalProgress?.Invoke(totalprogress, chat.ChatAccount);
            });

            Trace.TraceInformation(string.Format("====get chats,Count:[{0}]", chats.Count));
            return chats;
        }

        /// <summary>
        /// Looks for "&lt;jid&gt;.j" in the backup's chat icon folder and returns a thumbnail of
        /// it, or null when the file is absent or the resolved path falls outside that folder.
        /// </summary>
        byte[] GetChatIcon(string key_remote_jid)
        {
            var iconFolder = WhatsAppBackupNameConfig.GetChatIconSavePath(_backupPath);
            var chaticon = new FileInfo(Path.Combine(iconFolder, key_remote_jid + ".j"));
            // The containment check keeps a jid that holds ".." or separators from resolving to a
            // file outside the icon folder.
            if (IsPathInsideFolder(iconFolder, chaticon.FullName) && chaticon.Exists)
            {
                return Utilities.WPF.Photo.ImageHelper.GetPhotoThumbnailData(chaticon.FullName);
            }

            return null;
        }

        /// <summary>
        /// For a chat that is not a one-to-one account, returns one change record of type 3 dated
        /// at chat creation, with the hash text passed through unchanged; one-to-one chats get
        /// null.
        /// </summary>
        WAGroupMembersChange GetGroupMembersChange(WAChat chat)
        {
            if (chat.ChatAccount.EndsWith("@s.whatsapp.net"))
            {
                return null;
            }
            return new WAGroupMembersChange()
            {
                ChangeDate = chat.CreateTime,
                ChangeType = 3,
                GroupJID = chat.ChatAccount,
                HashBeforeChange = "2jmj7l5r"
            };
        }

        /// <summary>
        /// One-to-one chats get null. Groups get one member per participant whose user jid row is
        /// known, with rank 2 read as admin. Unknown participants are dropped.
        /// </summary>
        List<WAGroupMember> GetGroupMembers(WAChat chat)
        {
            if (chat.ChatAccount.EndsWith("@s.whatsapp.net"))
            {
                return null;
            }

            var members = new List<WAGroupMember>();

            // The chat account came from _jidDicts, which is built from dbJids, so First finds the
            // group's row.
            var groupJidRowId = dbJids.First(jid => jid.raw_string == chat.ChatAccount)._id;
            var participants = _whatsAppDb.GetGroup_Participant_Users(groupJidRowId);
            participants.ForEach(p =>
            {
                var member = new WAGroupMember();
                member.IsActive = chat.Archived;
                member.IsAdmin = p.rank == 2;

                if (!_jidDicts.ContainsKey(p.user_jid_row_id))
                {
                    return;
                }
                member.MemberJID = _jidDicts[p.user_jid_row_id];
                members.Add(member);
            });


            return members;
        }

        /// <summary>
        /// Builds a chat's messages from one of two schemas and sets chat.LastMsgDate to the newest
        /// message date. It needs GetWAChats to have filled the table fields and _jidDicts first.
        /// </summary>
        List<WAMessage> GetWAMessage(int chatId, WAChat chat, double totalprogress)
        {
            double currentprogress = 0;
            var messages = new List<WAMessage>();
            // The legacy branch runs only when the newer message table, after any recovered rows
            // are merged, has no rows at all.
            if (waMessages.Count == 0)
            {
                if (waOldMessage == null || waOldMessage.Count == 0)
                {
                    return messages;
                }
                // Legacy rows belong to a chat by key_remote_jid text, not by chat row id.
                var wamessages = this.waOldMessage.FindAll(ms => ms.key_remote_jid == chat.ChatAccount);
                var sort = 1;
                // This local is read from the database at this point and hides the field of the
                // same name for the rest of this branch.
                var walinks = this._whatsAppDb.GetMessage_Links();
                wamessages.ForEach(ms =>
                {
                    // Fraction of this chat's messages handled so far, from just above 0 up to 1.
                    var progress = (++currentprogress / wamessages.Count);
                    var message = new WAMessage();
                    message.IsDeleted = ms.IsDeleteData;
                    message.Status = ms.status.Value;
                    message.FromMe = ms.key_from_me;
                    message.StanzaID = ms.key_id;
                    message.Sort = sort;
                    message.MessageDate = GetDateTime(ms.timestamp.GetValueOrDefault());
                    message.RecipientCount = ms.recipient_count.HasValue ? ms.recipient_count.Value : 0;
                    // A server receipt time of -1 means none was stored, so the received time is
                    // used as the send time.
                    message.SendTime = GetDateTime(ms.receipt_server_timestamp.Value == -1 ? ms.received_timestamp.Value : ms.receipt_server_timestamp.Value);
                    message.ReceivedTime = GetDateTime(ms.received_timestamp.GetValueOrDefault());
                    // Sent messages get only a To account and received ones only a From account;
                    // both come from GetAccountForKeyId.
                    message.FromAccount = message.FromMe ? null : GetAccountForKeyId(ms, message);
                    message.ToAccount = message.FromMe ? GetAccountForKeyId(ms, message) : null;

                    if (message.FromAccount == null && message.ToAccount == null)
                    {
                        message.FromAccount = ms.key_remote_jid;
                    }

                    message.Flags = Flags.LastMessageInChunk | Flags.TextPresent;
                    message.MessageType = GetMessageType(ms);
                    // A link row turns the message into URLText. The URL comes from data, the
                    // title and summary from the caption and name columns, and the thumbnail from
                    // the Java-serialized thumb_image.
                    var link = walinks.Find(p => p.message_row_id == ms._id);
                    if (link != null)
                    {
                        message.Link = new WALink()
                        {
                            Url = ms.data,
                            Url2 = ms.media_url,
                            Title = ms.media_caption,
                            Summary = ms.media_name,
                            TimeStamp = GetDateTime(ms.timestamp.GetValueOrDefault()),
                            ThumbData = GetMediaThumb(ms.thumb_image)
                        };
                        if (!message.Link.Url.StartsWith("http"))
                        {
                            message.Link.Url = message.Link.Url.Substring(message.Link.Url.IndexOf("http"));
                            message.Link.Url = message.Link.Url.Split('\n')[0].Split(' ')[0];
                        }

                        message.MessageType = Model.MessageType.URLText;
                    }
                    if (message.MessageType == Model.MessageType.Poll)
                    {
                        message.VoteAndroidData = this.message_Poll_Options.FindAll(poll=>poll.message_row_id==ms._id);
                    }
                    // Non-text messages get a section id of year and month in "yyyy-MM" form,
                    // prefixed with "doc-" when the legacy media type is 9.
                    if (message.MessageType != Model.MessageType.Text)
                    {
                        message.MediaSectionID = ms.media_wa_type == 9 ? "doc-" : "";
                        message.MediaSectionID += message.MessageDate.ToString("yyyy-MM");
                    }
                    // Each of these types replaces the default flags. Unknown messages get
                    // BlankUserMessage when sent and BlankMyMessage when received.
                    if (message.MessageType == Model.MessageType.System)
                    {
                        message.Flags = Flags.SystemMessage;
                    }
                    else if (message.MessageType == Model.MessageType.Missed)
                    {
                        message.Flags = Flags.MissedMessage;
                    }
                    else if (message.MessageType == Model.MessageType.Video)
                    {
                        message.Flags = Flags.DeletedMessage;
                    }
                    else if (message.MessageType == Model.MessageType.Unknown)
                    {
                        message.Flags = message.FromMe ? Flags.BlankUserMessage : Flags.BlankMyMessage;
                    }

                    // A media row sends the message down the media path. Otherwise the media type
                    // picks the contact-card path (4, 14), the location path (5, 16) or plain
                    // text.
                    var media = this.waMessageMedia.FirstOrDefault(media => media.message_row_id == ms._id);
                    if (media != null)
                    {
                        if (message.MessageType != Model.MessageType.VCardPlural)
                        {
                            // Type 0 uses the data column as text; other types use the caption, or
                            // the media name when the caption is empty. VCardPlural keeps no text
                            // here.
                            message.Text = ms.media_wa_type == 0 ? ms.data : (string.IsNullOrEmpty(ms.media_caption) ? ms.media_name : ms.media_caption);
                        }

                        message.AndroidData = ms;
                        message.Media = GetOldWAMedia(ms, media,message.Link!=null);
                        if (message.Media != null)
                        {
                            message.Media.AndroidData = media;
                        }
                    }
                    else if (ms.media_wa_type == 4 || ms.media_wa_type == 14)
                    {
                        // Returns the card names and card strings as a two-item array; the WAMedia
                        // is only built when that array is not null.
                        var contacts = GetVCardName(ms);
                        if (contacts != null)
                        {
                            message.Media = new WAMedia()
                            {
                                IsDeleted = ms.IsDeleteData,
                                VCardName = contacts[0],
                                VCardString = contacts[1],
                            };
                        }
                        message.Text = ms.data;
                        message.AndroidData = ms;

                        if (message.MessageType == Model.MessageType.VCard)
                        {
                            // The card name is matched against jid.user after removing "+", e.g.
                            // "+12345" matches the user "12345".
                            var jid = dbJids.FirstOrDefault(jid => jid.user == message.Media.VCardName.Replace("+", ""));
                            if (jid != null)
                            {
                                //联系人头像
                                message.ContactIconBytes = GetChatIcon(jid.raw_string);
                            }
                        }
                    }
                    else if (ms.media_wa_type == 5 || ms.media_wa_type == 16)
                    {
                        // Legacy rows keep coordinates on the message row itself, unlike the newer
                        // schema's separate location table.
                        message.Media = new WAMedia()
                        {
                            IsDeleted = ms.IsDeleteData,
                            Latitude = ms.latitude.Value,
                            Longitude = ms.longitude.Value
                        };
                        message.Text = ms.data;
                    }
                    else
                    {
                        message.Text = ms.data;
                        message.AndroidData = ms;
                    }
                    if (message.MessageType == Model.MessageType.Audio && message.Media.MimeType == "audio/ogg; codecs=opus")
                    {
                        message.ContactIconBytes = GetChatIcon(message.FromAccount);
                    }

                    // Group-typed rows are left out of the result but still counted in progress.
                    if (message.MessageType != Model.MessageType.Group)
                    {
                        messages.Add(message);
                    }

                    // totalprogress is where this chat ends, so the unfinished share is
                    // subtracted. With 4 chats, a chat ending at 50 and half its messages done
                    // reports 50 - 0.5*100/4 = 37.5.
                    ConvertUniversalProgress?.Invoke(totalprogress - (1 - progress) * 100 / dbChats.Count, message.Media != null ? message.Media.MediaName : message.Text);
                });
                
                // This branch returns early, so it sets LastMsgDate itself instead of reaching the
                // shared code at the end.
                if (messages.Any())
                {
                    chat.LastMsgDate = messages.Max(p => p.MessageDate);
                }

                return messages;
            }
            else
            {
                // Newer-table rows belong to a chat by chat_row_id, which is the chat's _id passed
                // in.
                var wamessages = waMessages.FindAll(ms => ms.chat_row_id == chatId);
                var sort = 1;

                wamessages.ForEach(ms =>
                {
                    var progress = (++currentprogress / wamessages.Count);
                    var message = new WAMessage();
                    message.IsDeleted = ms.IsDeleteData;
                    message.Status = ms.status.Value;
                    message.FromMe = (ms.from_me == 1);
                    message.StanzaID = ms.key_id;
                    message.Sort = sort;
                    message.MessageDate = GetDateTime(ms.timestamp.GetValueOrDefault());
                    message.RecipientCount = ms.recipient_count == null ? 0 : ms.recipient_count.Value;
                    message.SendTime = GetDateTime(ms.receipt_server_timestamp.Value == -1 ? ms.received_timestamp.Value : ms.receipt_server_timestamp.Value);
                    message.ReceivedTime = GetDateTime(ms.received_timestamp.GetValueOrDefault());
                    // From and To come straight from the own account and the chat account; group
                    // senders are refined below.
                    message.FromAccount = message.FromMe ? myAccount : chat.ChatAccount;
                    message.ToAccount = message.FromMe ? chat.ChatAccount : myAccount;

                    if (message.FromAccount == null && message.ToAccount == null)
                    {
                        message.FromAccount = myAccount;
                    }

                    message.Flags = Flags.LastMessageInChunk | Flags.TextPresent;
                    message.MessageType = GetMessageType(ms);
                    // For incoming group messages the sender comes from sender_jid_row_id when
                    // known, and the name falls back from contact display name to the raw jid.
                    if (chat.IsGroup && !message.FromMe)
                    {
                        // A sender row id of 0 or an unknown id leaves FromAccount as the group
                        // account.
                        if (ms.sender_jid_row_id != 0 && _jidDicts.ContainsKey(ms.sender_jid_row_id))
                        {
                            message.FromAccount = _jidDicts[ms.sender_jid_row_id];
                        }

                        if (message.FromAccountName == null)
                        {
                            message.FromAccountName = wa_Contacts.FirstOrDefault(contact => message.FromAccount.Equals(contact.jid))?.display_name;
                        }
                        if (message.FromAccountName == null)
                        {
                            message.FromAccountName = message.FromAccount;
                        }
                    }


                    if (chat.IsGroup)
                    {
                        message.IsGroup = true;
                        message.GroupAccount = chat.ChatAccount;
                    }

                    // This uses the merged links field, so recovered links apply. The title and
                    // summary come from the message_text row and fall back to text_data.
                    var link = walinks.Find(p => p.message_row_id == ms._id);
                    if (link != null)
                    {
                        message.Link = new WALink()
                        {
                            AndroidMessageLink = link,
                            Url = ms.text_data,
                            Url2 = ms.text_data,
                            Title = waMessageText.FirstOrDefault(mt => mt.message_row_id == ms._id)?.page_title ?? ms.text_data,
                            Summary = waMessageText.FirstOrDefault(mt => mt.message_row_id == ms._id)?.description ?? ms.text_data,
                            TimeStamp = GetDateTime(ms.timestamp.GetValueOrDefault()),
                            ThumbData = waMessageThumbnail.FirstOrDefault(mthumb => mthumb.message_row_id == ms._id)?.thumbnail,
                        };
                        message.MessageType = Model.MessageType.URLText;
                    }
                    if (message.MessageType == Model.MessageType.Poll)
                    {
                        message.VoteAndroidData = this.message_Poll_Options.FindAll(poll => poll.message_row_id == ms._id);
                    }
                    if (message.MessageType != Model.MessageType.Text)
                    {
                        // Here the document prefix depends on message_type 9, the newer schema's
                        // document code.
                        message.MediaSectionID = ms.message_type == 9 ? "doc-" : "";
                        message.MediaSectionID += message.MessageDate.ToString("yyyy-MM");
                    }
                    if (message.MessageType == Model.MessageType.System)
                    {
                        message.Flags = Flags.SystemMessage;
                    }
                    else if (message.MessageType == Model.MessageType.Missed)
                    {
                        message.Flags = Flags.MissedMessage;
                    }
                    else if (message.MessageType == Model.MessageType.Video)
                    {
                        message.Flags = Flags.DeletedMessage;
                    }
                    else if (message.MessageType == Model.MessageType.Unknown)
                    {
                        message.Flags = message.FromMe ? Flags.BlankUserMessage : Flags.BlankMyMessage;
                    }
                    // Any thumbnail row for the message is kept, whatever its type.
                    message.ThumbnailAndroidData = waMessageThumbnail.FirstOrDefault(t => t.message_row_id == ms._id);


                    var media = this.waMessageMedia.FirstOrDefault(media => media.message_row_id == ms._id);
                    // With a media row, types 4 and 14 take the contact-card path whatever
                    // GetMessageType returned; every other type becomes a WAMedia.
                    if (media != null)
                    {
                        if (ms.message_type == 4 || ms.message_type == 14)
                        {
                            message.VCardAndroidData = waMessageVCard.FindAll(vcard => vcard.message_row_id == ms._id);
                            var contacts = GetVCardName(ms);
                            if (contacts != null)
                            {
                                message.Media = new WAMedia()
                                {
                                    IsDeleted = ms.IsDeleteData,
                                    VCardName = contacts[0],
                                    VCardString = contacts[1],
                                };
                            }

                            message.Text = ms.text_data;
                            message.Android2022Data = ms;
                            if (message.MessageType == Model.MessageType.VCard)
                            {
                                // When the card has no name, VCardName is null and the lookup
                                // throws; the catch logs it and leaves ContactIconBytes unset.
                                try
                                {
                                    var jid = dbJids.FirstOrDefault(jid => jid.user == message.Media.VCardName.Replace("+", ""));
                                    if (jid != null)
                                    {
                                        //联系人头像
                                        message.ContactIconBytes = GetChatIcon(jid.raw_string);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Trace.TraceError("FromAndroid2022 vcard : " + ex.Message);
                                }
                            }

                        }
                        else
                        {
                            if (message.MessageType != Model.MessageType.VCardPlural)
                            {
                                message.Text = ms.message_type == 0 ? ms.text_data : (string.IsNullOrEmpty(media.media_caption) ? media.media_name : media.media_caption);
                            }

                            message.Android2022Data = ms;
                            // The media owner is the own account for sent messages. For group
                            // messages it is the known sender, or the own account when the sender
                            // is unknown. Otherwise it is the chat account.
                            message.Media = GetWAMedia(ms.from_me == 1 ? myAccount : (chat.ChatAccount.EndsWith("@g.us") ? (_jidDicts.ContainsKey(ms.sender_jid_row_id) ? _jidDicts[ms.sender_jid_row_id] : myAccount) : chat.ChatAccount), ms, media, message.Link != null);
                            if (message.Media != null)
                            {
                                message.Media.AndroidData = media;
                            }
                        }
                    }
                    else if (ms.message_type == 4 || ms.message_type == 14)
                    {
                        message.VCardAndroidData = waMessageVCard.FindAll(vcard => vcard.message_row_id == ms._id);
                        var contacts = GetVCardName(ms);
                        if (contacts != null)
                        {
                            message.Media = new WAMedia()
                            {
                                IsDeleted = ms.IsDeleteData,
                                VCardName = contacts[0],
                                VCardString = contacts[1],
                            };
                        }

                        message.Text = ms.text_data;
                        message.Android2022Data = ms;
                        if (message.MessageType == Model.MessageType.VCard)
                        {
                            try
                            {
                                var jid = dbJids.FirstOrDefault(jid => jid.user == message.Media.VCardName.Replace("+", ""));
                                if (jid != null)
                                {
                                    //联系人头像
                                    message.ContactIconBytes = GetChatIcon(jid.raw_string);
                                }
                            }
                            catch (Exception ex)
                            {
                                Trace.TraceError("FromAndroid2022 vcard : " + ex.Message);
                            }
                        }

                    }
                    else if (ms.message_type == 5 || ms.message_type == 16)
                    {
                        // The location WAMedia is built even without a location row; then both
                        // coordinates stay 0.
                        var locationMedia = new WAMedia();
                        locationMedia.IsDeleted = ms.IsDeleteData;
                        var location = waMessageLocation.FirstOrDefault(location => location.message_row_id == ms._id);
                        if (location != null)
                        {
                            message.AndroidLocationData = location;
                            locationMedia.Latitude = location.latitude.GetValueOrDefault();
                            locationMedia.Longitude = location.longitude.GetValueOrDefault();
                        }

                        message.Media = locationMedia;
                        message.Text = ms.text_data;
                    }
                    else
                    {
                        // Rows with message_type -1 and no text are dropped before being added or
                        // reported in progress.
                        if (ms.text_data == null && ms.message_type == -1)
                        {
                            return;
                        }
                        message.Text = ms.text_data;
                        message.Android2022Data = ms;
                    }
                    
                    if (message.MessageType == Model.MessageType.Audio && message.Media!=null&& message.Media.MimeType == "audio/ogg; codecs=opus")
                    {
                        message.ContactIconBytes = GetChatIcon(message.FromAccount);
                    }

                    if (message.MessageType != Model.MessageType.Group)
                    {
                        messages.Add(message);
                    }

                    ConvertUniversalProgress?.Invoke(totalprogress - (1 - progress) * 100 / dbChats.Count, message.Media != null ? message.Media.MediaName : message.Text);
                });
            }

            if (messages.Any())
            {
                chat.LastMsgDate = messages.Max(p => p.MessageDate);
            }

            return messages;
        }

        /// <summary>
        /// Returns null for plain text without a link. Otherwise it moves the media file from
        /// "&lt;backup&gt;/WhatsApp/&lt;file_path&gt;" to
        /// "&lt;backup&gt;/Media/&lt;jid&gt;/&lt;u0&gt;/&lt;u1&gt;/&lt;uuid&gt;&lt;ext&gt;", e.g.
        /// uuid "ab12" and file "x.jpg" give Media/&lt;jid&gt;/a/b/ab12.jpg.
        /// </summary>
        WAMedia GetOldWAMedia(messages ms, message_media media, bool isLink)
        {
            if (ms.media_wa_type == 0 && !isLink)
            {
                return null;
            }
            var waMedia = new WAMedia() { IsDeleted = media.IsDeleteData };
            waMedia.AuthorName = string.IsNullOrEmpty(media.media_caption) ? media.media_name : media.media_caption;
            waMedia.FileSize = media.file_size.GetValueOrDefault();
            waMedia.MediaCaption = media.media_caption;
            waMedia.MediaDuration = media.media_duration.GetValueOrDefault();
            waMedia.MediaHash = media.file_hash;
            var mediaRoot = CreateFolder(_backupPath, "Media");
            // The two single-character subfolders come from the first two characters of
            // media_job_uuid, so the uuid must be at least two characters long.
            var targetFolder = System.IO.Path.Combine(mediaRoot, ms.key_remote_jid, media.media_job_uuid.Substring(0, 1), media.media_job_uuid.Substring(1, 1));
            var fileName = media.media_job_uuid + TryGetExtension(media.file_path);
            var target = System.IO.Path.Combine(targetFolder, fileName);

            // If the jid or uuid would resolve outside the Media folder, nothing is created or
            // moved and MediaLocalPath stays unset.
            if (IsPathInsideFolder(mediaRoot, targetFolder) && IsPathInsideFolder(mediaRoot, target))
            {
                CreateFolder(targetFolder, "");

                if (media.file_path != null)
                {
                    var sourceRoot = Path.Combine(_backupPath, "WhatsApp");
                    var sourcePath = Path.Combine(sourceRoot, media.file_path);
                    if (IsPathInsideFolder(sourceRoot, sourcePath))
                    {
                        FileInfo info = new System.IO.FileInfo(sourcePath);
                        if (info.Exists)
                        {
                            // The file is moved, not copied, so a later run finds it only at the
                            // target. FileInfo.MoveTo without overwrite throws if the target
                            // already exists.
                            info.MoveTo(target);
                        }
                    }
                }

                waMedia.MediaLocalPath = target;
            }

            waMedia.MediaType = ms.media_wa_type;
            waMedia.MediaName = media.media_name;
            waMedia.MediaOrigin = ms.origin;
            waMedia.MediaUrl = media.message_url;
            waMedia.MediaUrlDate = GetDateTime(ms.timestamp.GetValueOrDefault());
            waMedia.MimeType = media.mime_type;
            waMedia.DirectPath = media.direct_path;
            waMedia.MediaKey = media.media_key;
            waMedia.CreateManifest();
            return waMedia;
        }

        /// <summary>
        /// Unlike the legacy path, this leaves the file where it is and points MediaLocalPath into
        /// "&lt;backup&gt;/WhatsApp"; it returns null for plain text without a link.
        /// </summary>
        WAMedia GetWAMedia(string key_remote_jid, message ms, message_media media,bool isLink)
        {
            if (ms.message_type == 0 && !isLink)
            {
                return null;
            }

            // A trailing dot becomes an underscore, e.g. "Media/x." becomes "Media/x_". This
            // changes the shared media row itself, so every later reader sees the new path.
            if (media.file_path != null && media.file_path.EndsWith("."))
            {
                media.file_path = media.file_path.Substring(0, media.file_path.Length - 1);
                media.file_path += ("_");
            }

            var waMedia = new WAMedia() { IsDeleted = media.IsDeleteData };

            waMedia.AuthorName = string.IsNullOrEmpty(media.media_caption) ? media.media_name : media.media_caption;
            waMedia.FileSize = media.file_size.GetValueOrDefault();
            waMedia.MediaCaption = media.media_caption;
            waMedia.MediaDuration = media.media_duration.GetValueOrDefault();
            waMedia.MediaHash = media.file_hash;
            // MediaLocalPath is only set when file_path resolves inside the backup's "WhatsApp"
            // folder.
            if (media.file_path != null)
            {
                var sourceRoot = Path.Combine(_backupPath, "WhatsApp");
                var localPath = Path.Combine(sourceRoot, media.file_path);
                if (IsPathInsideFolder(sourceRoot, localPath))
                {
                    waMedia.MediaLocalPath = localPath;
                }
            }

            waMedia.MediaType = ms.message_type.Value;
            waMedia.MediaName = media.media_name;
            waMedia.MediaOrigin = ms.origin.Value;
            waMedia.MediaUrl = media.message_url;
            waMedia.MediaUrlDate = GetDateTime(ms.timestamp.GetValueOrDefault());
            waMedia.MimeType = media.mime_type;
            waMedia.DirectPath = media.direct_path;
            waMedia.MediaKey = media.media_key;
            waMedia.CreateManifest();
            return waMedia;
        }

        /// <summary>
        /// In one-to-one chats, incoming messages use remote_resource and outgoing ones use
        /// key_remote_jid. In other chats a matching receipt's remote_resource wins, with the same
        /// fallback when it is empty.
        /// </summary>
        string GetAccountForKeyId(messages ms, WAMessage message)
        {
            if (ms.key_remote_jid.EndsWith("@s.whatsapp.net"))
            {
                if (!ms.key_from_me)
                {
                    return ms.remote_resource;
                }
                else
                {
                    return ms.key_remote_jid;
                }
            }
            // Receipts are loaded once and shared with the newer-schema overload below.
            if (receipts == null)
            {
                receipts = this._whatsAppDb.GetReceipts();
            }

            // The first receipt with the same key_id is used and also stored on the message.
            var receipt = receipts.FirstOrDefault(p => p.key_id == ms.key_id);
            message.AndroidReceipts = receipt;
            var remote_resource = receipt?.remote_resource;
            if (!string.IsNullOrEmpty(remote_resource))
            {
                return remote_resource;
            }
            else
            {
                if (!ms.key_from_me)
                {
                    return ms.remote_resource;
                }
                else
                {
                    return ms.key_remote_jid;
                }
            }

        }

        /// <summary>
        /// Returns the extension with its dot, or "" for a null or empty path. Path.GetExtension is
        /// tried first, then the last-dot fallback below.
        /// </summary>
        public static string TryGetExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }

            var extension = "";
            try
            {
                extension = Path.GetExtension(path);
            }
            catch (Exception)
            {
                extension = "";
            }
            // The fallback runs when GetExtension threw or returned empty. For "file." the last
            // dot gives ".". For "a.b/c" the piece ".b/c" holds a separator, so it gives "".
            if (string.IsNullOrEmpty(extension))
            {
                try
                {
                    var index = path.LastIndexOf(".");
                    if (index > 0)
                    {
                        extension = path.Substring(index, path.Length - index);
                        if (extension.Contains("\\") || extension.Contains("/"))
                        {
                            extension = "";
                        }
                    }
                }
                catch
                {
                    extension = "";
                }
            }
            return extension;
        }

        /// <summary>
        /// Reports whether path resolves inside baseFolder, comparing without case.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string path)
        {
            // Adding a separator stops a sibling with the same prefix from matching, e.g.
            // "C:\Media2\x" is not inside "C:\Media". The folder itself ("C:\Media") is not
            // counted as inside either.
            var root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Combines folder and sub, creates the folder if needed and returns it; an empty sub
        /// returns folder itself.
        /// </summary>
        string CreateFolder(string folder, string sub)
        {
            folder = Path.Combine(folder, sub);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return folder;
        }


        /// <summary>
        /// Returns [names, cards] for a newer-schema message. With no vcard row it is [text_data,
        /// ""]. Type 4 gives one card. Type 14 gives all cards joined by separators. Other types
        /// give null.
        /// </summary>
        string[] GetVCardName(message ms)
        {
            // With no vcard row the second item is "", not null.
            if (waMessageVCard.FirstOrDefault(vcard => vcard.message_row_id == ms._id) == null)
            {
                return new string[] { ms.text_data, "" };
            }
            if (ms.message_type == 4 || ms.message_type == 14)
            {
                if (ms.message_type == 4)
                {
                    if (ms.text_data == null && waMessageVCard.First(vcard => vcard.message_row_id == ms._id).vcard != null)
                    {
                        var cardText = waMessageVCard.First(vcard => vcard.message_row_id == ms._id).vcard;
                        // With no text, the name comes from the card's "FN:" line, e.g. "FN:Ann
                        // Lee" gives "Ann Lee". This also overwrites text_data on the shared row.
                        ms.text_data = cardText.Split('\n').FirstOrDefault(line => line.StartsWith("FN:"));
                        if (ms.text_data != null)
                        {
                            ms.text_data = ms.text_data.Substring(3);
                        }
                    }


                    return new string[] { ms.text_data, waMessageVCard.First(vcard => vcard.message_row_id == ms._id).vcard };
                }
                // The names start with the message text, then each formatted name is added after
                // the name separator. The cards are joined with the card separator, e.g. cards for
                // Ann and Bob give "<text>_$!<Name-Separator>!$_Ann_$!<Name-Separator>!$_Bob".
                var cardSeparator = "_$!<VCard-Separator>!$_";
                var nameSeparator = "_$!<Name-Separator>!$_";
                var cards = waMessageVCard.FindAll(vcard => vcard.message_row_id == ms._id);
                var names = ms.text_data;
                if (names == null)
                {
                    names = "";
                }
                string vcard = null;
                foreach (var card in cards)
                {
                    var parsedCard = new vCard(new StringReader(card.vcard));
                    if (!string.IsNullOrEmpty(parsedCard.FormattedName))
                    {
                        names += (nameSeparator + parsedCard.FormattedName);
                    }
                    if (!string.IsNullOrEmpty(vcard))
                    {
                        vcard = vcard + cardSeparator + card.vcard;
                    }
                    else
                    {
                        vcard = card.vcard;
                    }
                }

                return new string[] { names, vcard };
            }

            return null;
        }

        /// <summary>
        /// The legacy form returns [media_name, data] when data holds the card. Otherwise it parses
        /// a list of cards from the Java-serialized thumb_image and joins them like the overload
        /// above; non-card types give null.
        /// </summary>
        string[] GetVCardName(messages ms)
        {
            if (ms.media_wa_type == 4 || ms.media_wa_type == 14)
            {
                // A non-empty data column is taken as the card text itself, with no parsing.
                if (!string.IsNullOrEmpty(ms.data))
                {
                    return new string[] { ms.media_name, ms.data };
                }
                var cardSeparator = "_$!<VCard-Separator>!$_";
                var nameSeparator = "_$!<Name-Separator>!$_";
                var cards = GetContactList(ms.thumb_image);
                var names = ms.media_name;
                string vcard = null;
                foreach (var card in cards)
                {
                    var parsedCard = new vCard(new StringReader(card));
                    if (!string.IsNullOrEmpty(parsedCard.FormattedName))
                    {
                        names += (nameSeparator + parsedCard.FormattedName);
                    }
                    if (!string.IsNullOrEmpty(vcard))
                    {
                        vcard = vcard + cardSeparator + card;
                    }
                    else
                    {
                        vcard = card;
                    }

                }

                return new string[] { names, vcard };
            }
            return null;
        }

        /// <summary>
        /// For group chats, builds creator data from participants of rank 2; one-to-one chats and
        /// errors give null.
        /// </summary>
        WAGroupInfo GetGroupInfo(WAChat chat)
        {
            try
            {
                if (chat.ChatAccount.EndsWith("@s.whatsapp.net"))
                {
                    return null;
                }

                WAGroupInfo groupInfo = null;
                var groupJidRowId = dbJids.First(jid => jid.raw_string == chat.ChatAccount)._id;
                var participants = _whatsAppDb.GetGroup_Participant_Users(groupJidRowId);
                participants.ForEach(p =>
                {
                    // Each rank-2 participant replaces groupInfo, so the last one decides the
                    // creator. If that one's jid is unknown, CreatorJID stays null.
                    if (p.rank != 2)
                    {
                        return;
                    }

                    groupInfo = new WAGroupInfo();
                    groupInfo.CreationDate = chat.CreateTime;

                    if (!_jidDicts.ContainsKey(p.user_jid_row_id))
                    {
                        return;
                    }
                    groupInfo.CreatorJID = _jidDicts[p.user_jid_row_id];
                    groupInfo.SubjectOwnerJID = _jidDicts[p.user_jid_row_id];
                    groupInfo.SubJectTimeStamp = chat.CreateTime;
                });

                // A groupInfo without a creator is dropped; no rank-2 participant at all also
                // gives null.
                if (groupInfo != null && groupInfo.CreatorJID == null)
                {
                    return null;
                }

                return groupInfo;
            }
            catch (Exception ex)
            {
                Trace.TraceError("FromAndroid2022 GetGroupInfo" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Newer-schema lookup: returns the first matching receipt's remote_resource, or null, and
        /// stores the receipt on the message.
        /// </summary>
        string GetAccountForKeyId(message ms, WAMessage message)
        {
            if (receipts == null)
            {
                receipts = this._whatsAppDb.GetReceipts();
            }

            var receipt = receipts.FirstOrDefault(p => p.key_id == ms.key_id);
            message.AndroidReceipts = receipt;
            return receipt?.remote_resource;
        }

        /// <summary>
        /// Reads androidTime as milliseconds since the Unix epoch in UTC and returns local time,
        /// e.g. 1000 is one second after the epoch, shifted to the local zone.
        /// </summary>
        DateTime GetDateTime(double androidTime)
        {
            // A zero timestamp stands for the current moment, so missing times become now.
            if (androidTime == 0)
            {
                androidTime = GetAndroidTime(DateTime.UtcNow);
            }

            DateTime dateToReturn;
            try
            {
                DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // Negative values are used as their absolute value, so -1000 and 1000 give the
                // same time.
                dateToReturn = date.AddMilliseconds(Math.Abs(androidTime));
                dateToReturn = dateToReturn.ToLocalTime();
            }
            catch (Exception ex)
            {
                // Values too large for AddMilliseconds land here and return a fixed early value of
                // unspecified kind.
                Trace.TraceError("Get Time Failed!:" + ex.Message);
                return new DateTime(1970, 1, 1, 8, 0, 0);
            }

            return dateToReturn;
        }

        /// <summary>
        /// Gives the current time in epoch milliseconds for GetDateTime, which calls it only for
        /// zero timestamps; it returns 0 on failure.
        /// </summary>
        long GetAndroidTime(DateTime createTime)
        {
            try
            {
                // epoch has unspecified kind and the input is UtcNow, so the difference is true
                // epoch milliseconds.
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);
                System.TimeSpan elapsed = createTime - epoch;
                return (long)elapsed.TotalMilliseconds;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Get Android Time Failed!:" + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Maps legacy media_wa_type codes to message types. Codes not listed, such as 6 to 9, 11
        /// or 13, stay Text.
        /// </summary>
        protected Model.MessageType GetMessageType(messages wamessage)
        {
            Model.MessageType messageType = Model.MessageType.Text;
            // A row whose remote_resource equals this fixed jid counts as Group and is later left
            // out of the message list.
            if (!string.IsNullOrEmpty(wamessage.remote_resource) && wamessage.remote_resource == @"0@s.whatsapp.net")
            {
                messageType = Model.MessageType.Group;
                return messageType;
            }

            switch (wamessage.media_wa_type)
            {
                case 0:
                    messageType = Model.MessageType.Text;
                    break;

                case 1:
                    messageType = Model.MessageType.Image;
                    break;

                case 2:
                    messageType = Model.MessageType.Audio;
                    break;

                case 3:
                    messageType = Model.MessageType.Video;
                    break;

                case 4:
                    messageType = Model.MessageType.VCard;
                    break;

                case 5:
                    messageType = Model.MessageType.Location;
                    break;

                case 10:
                    messageType = Model.MessageType.Unknown;
                    break;

                case 12:
                    messageType = Model.MessageType.Invalid;
                    break;
                case 14:
                    messageType = Model.MessageType.Media;
                    break;
                case 15:
                    messageType = Model.MessageType.Missed;
                    break;
                case 16:
                    messageType = Model.MessageType.VCardPlural;
                    break;
                case 17:
                    messageType = Model.MessageType.Live;
                    break;
                case 20:
                    messageType = Model.MessageType.System;
                    break;
                case 66:
                    messageType = Model.MessageType.Poll;
                    break;
                case 81:
                    messageType = Model.MessageType.Karaoke;
                    break;
                case -1:
                    messageType = Model.MessageType.Group;
                    break;
                default:
                    break;
            }

            return messageType;
        }

        /// <summary>
        /// Maps newer-schema message_type codes. The numbers differ from the legacy mapping, e.g.
        /// 14 is Missed here but Media there. A chat_row_id of -1 or code 7 gives Group, and a null
        /// or unlisted code gives Text.
        /// </summary>
        protected Model.MessageType GetMessageType(message wamessage)
        {
            Model.MessageType messageType = Model.MessageType.Text;
            if (wamessage.chat_row_id == -1)
            {
                messageType = Model.MessageType.Group;
                return messageType;
            }

            if (wamessage.message_type != null)
            {
                switch (wamessage.message_type.Value)
                {
                    // All of these codes are shown as text; their original kinds are not kept.
                    case 0:
                    case 6:
                    case 8:
                    case 10:
                    case 12:
                    case 17:
                    case 18:
                    case 19:
                        messageType = Model.MessageType.Text;
                        break;

                    case 7:
                        messageType = Model.MessageType.Group;
                        break;

                    case 9:
                        messageType = Model.MessageType.Document;
                        break;

                    case 1:
                        messageType = Model.MessageType.Image;
                        break;

                    case 20:
                        messageType = Model.MessageType.System;
                        break;

                    case 3:
                        messageType = Model.MessageType.Video;
                        break;

                    case 13:
                        messageType = Model.MessageType.Media;
                        break;

                    case 4:
                        messageType = Model.MessageType.VCard;
                        break;

                    case 14:
                        messageType = Model.MessageType.Missed;
                        break;

                    case 11:
                        messageType = Model.MessageType.Invalid;
                        break;

                    case 2:
                        messageType = Model.MessageType.Audio;
                        break;

                    case 5:
                        messageType = Model.MessageType.Location;
                        break;

                    case 16:
                        messageType = Model.MessageType.Live;
                        break;

                    case 15:
                        messageType = Model.MessageType.VCardPlural;
                        break;

                    case 66:
                        messageType = Model.MessageType.Poll;
                        break;

                    case 81:
                        messageType = Model.MessageType.Karaoke;
                        break;
                    case -1:
                        messageType = Model.MessageType.Group;
                        break;
                    default: break;
                }

            }
            return messageType;
        }

        /// <summary>
        /// Parses a Java-serialized bean and returns its data as bytes. It returns null for empty
        /// input or when the data is not a byte array.
        /// </summary>
        protected byte[] GetMediaThumb(byte[] thumb_image)
        {
            if (thumb_image == null || thumb_image.Length == 0)
            {
                return null;
            }

            return new calriVio.Service.WhatsApp.JavaBeanParse.ParseJavaBean(thumb_image).execute().data as byte[];
        }

        /// <summary>
        /// Same parsing as GetMediaThumb, returning the data as a list of card strings or null.
        /// </summary>
        protected List<string> GetContactList(byte[] thumb_image)
        {
            if (thumb_image == null || thumb_image.Length == 0)
            {
                return null;
            }

            return new calriVio.Service.WhatsApp.JavaBeanParse.ParseJavaBean(thumb_image).execute().data as List<string>;
        }

        /// <summary>
        /// A fresh GUID folder under the application cache; the recovery jar writes CSVs here and
        /// AnalysisText reads them from here.
        /// </summary>
        string outputDeletePath;

        /// <summary>
        /// Copies the message database into the cache, optionally runs the recovery jar on that
        /// copy, and opens the copy as _whatsAppDb.
        /// </summary>
        void ExportDeleteData()
        {
            outputDeletePath = Path.Combine(ApplicationTool.GetApplicationCachePath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(outputDeletePath);
            string databasePath = WhatsAppBackupNameConfig.GetDataBaseFullPath(this._backupPath, WhatsAppDataBaseType.Message);
            // Working on a copy leaves the backup's database untouched. The -wal and -shm files go
            // beside it so SQLite also sees writes still in the write-ahead log.
            var outputPath = Path.Combine(cachePath, Guid.NewGuid().ToString());
            var databaseCopy = CopyFile(databasePath, outputPath);
            CopyFile(databasePath.Replace(".db", ".db-wal"), outputPath);
            CopyFile(databasePath.Replace(".db", ".db-shm"), outputPath);
            if (_isAnalysisDeleteData)
            {
                Trace.TraceInformation("analysis delete data: " + this._backupPath);

                // Takes the first java.exe found anywhere under the application folder; fq.jar is
                // found the same way.
                var javaPath = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "java.exe", SearchOption.AllDirectories).FirstOrDefault();
                if (javaPath == null)
                {
                    Trace.TraceWarning("can not find java.exe while analysis delete data");
                }
                else
                {
                    var fqjarPath = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "fq.jar", SearchOption.AllDirectories).FirstOrDefault();
                    if (fqjarPath == null)
                    {
                        Trace.TraceWarning("can not find .jar while analysis delete data");
                    }
                    else
                    {
                        // Arguments are -jar "<jar>" "<database copy>" "<output folder>", each
                        // path quoted so spaces survive.
                        var commandStr = @"-jar """ + fqjarPath +
                                         @""" """ + databaseCopy + @""" """ + outputDeletePath + "\"";

                        try
                        {
                            using var process = new Process();
                            process.StartInfo.WorkingDirectory = Directory.GetParent(javaPath).FullName;
                            process.StartInfo.FileName = javaPath;
                            process.StartInfo.UseShellExecute = false;
                            process.StartInfo.CreateNoWindow = true;
                            process.StartInfo.Arguments = commandStr;
                            process.Start();
                            // The constructor blocks until the jar exits. A failure to start is
                            // only logged, and the database is still opened below.
                            process.WaitForExit();
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceWarning("analysis whatsapp db ex: " + ex.Message);
                        }
                    }
                }
            }

            // Opened whether recovery ran, was skipped or failed.
            _whatsAppDb = new AndroidWhatsApp2022Db(databaseCopy);
        }

        /// <summary>
        /// Copies source into targetDirectory, replacing an existing file of the same name, and
        /// returns the new path; it returns "" without copying when source is missing.
        /// </summary>
        string CopyFile(string source, string targetDirectory)
        {
            if (!File.Exists(source))
            {
                return "";
            }

            Directory.CreateDirectory(targetDirectory);
            var target = Path.Combine(targetDirectory, Path.GetFileName(source));
            if (File.Exists(target))
            {
                File.Delete(target);
            }

            File.Copy(source, target);
            return target;
        }

        /// <summary>
        /// For each table, recovered rows whose _id is not live are flagged as deleted, appended
        /// and re-sorted by _id. Media rows are matched by file hash instead. Text, thumbnail and
        /// location rows are appended as they are.
        /// </summary>
        void AnalysisDeleteChat()
        {
            if (!_isAnalysisDeleteData)
            {
                return;
            }

            List<chat> deletedDbchats = CreateObject<chat>();
            List<jid> deletedDbjids = CreateObject<jid>();
            List<message> deletedDbmessage = CreateObject<message>();
            List<messages> deletedDbmessages = CreateObject<messages>();
            List<message_link> deletedDbmessage_link = CreateObject<message_link>();
            List<message_text> deletedDbmessage_text = CreateObject<message_text>();
            List<message_thumbnail> deletedDbmessage_thumbnail = CreateObject<message_thumbnail>();
            List<message_media> deletedDbmessage_media = CreateObject<message_media>();
            List<message_location> deletedDbmessage_location = CreateObject<message_location>();
            List<message_vcard> deletedDbmessage_vcard = CreateObject<message_vcard>();
            List<Project.DB.WhatsApp.AndroidEntity.message_poll_option> deletedDbmessage_vote = CreateObject<Project.DB.WhatsApp.AndroidEntity.message_poll_option>();

            // ToDictionary needs unique live _id values; a repeated id throws and ends the merge
            // in the caller's catch.
            var availabledbChats = dbChats.ToDictionary(p => p._id);
            var currentdeletedchats = new List<Project.DB.WhatsApp.AndroidEntity.chat>();
            foreach (var item in deletedDbchats)
            {
                // The second check removes repeats within the recovered rows, since a row can be
                // in both the main and -wal CSVs.
                if (!availabledbChats.ContainsKey(item._id) && !currentdeletedchats.Any(p => p._id == item._id))
                {
                    item.IsDeleteData = true;
                    currentdeletedchats.Add(item);
                }
            }
            Trace.TraceInformation($"deleted chat count: {currentdeletedchats.Count}");
            // Recovered chats are appended after all live ones, so GetWAChats handles them last.
            dbChats.AddRange(currentdeletedchats);

            var availabledbjids = dbJids.ToDictionary(p => p._id);
            var currentDeletedJids = new List<Project.DB.WhatsApp.AndroidEntity.jid>();
            foreach (var item in deletedDbjids)
            {
                if (!availabledbjids.ContainsKey(item._id) && !currentDeletedJids.Any(p => p._id == item._id))
                {
                    // Recovered jids are appended but not flagged, since they only serve lookups.
                    currentDeletedJids.Add(item);
                }
            }
            dbJids.AddRange(currentDeletedJids);


            var availablewamsgs = waMessages.ToDictionary(p => p._id);
            var currentDeletedwamsgs = new List<message>();
            foreach (var item in deletedDbmessage)
            {
                if (!availablewamsgs.ContainsKey(item._id) && !currentDeletedwamsgs.Any(p => p._id == item._id))
                {
                    item.IsDeleteData = true;
                    currentDeletedwamsgs.Add(item);
                }
            }
            Trace.TraceInformation($"deleted message count: {currentDeletedwamsgs.Count}");
            waMessages.AddRange(currentDeletedwamsgs);
            // Re-sorting by _id puts recovered messages among live ones by row id, which fixes
            // their order inside each chat.
            waMessages = waMessages.OrderBy(p => p._id).ToList();

            var availablewaoldmsgs = waOldMessage.ToDictionary(p => p._id);
            var currentdeletedwaoldmsgs = new List<messages>();
            foreach (var item in deletedDbmessages)
            {
                if (!availablewaoldmsgs.ContainsKey(item._id) && !currentdeletedwaoldmsgs.Any(p => p._id == item._id))
                {
                    item.IsDeleteData = true;
                    currentdeletedwaoldmsgs.Add(item);
                }
            }
            waOldMessage.AddRange(currentdeletedwaoldmsgs);
            waOldMessage = waOldMessage.OrderBy(p => p._id).ToList();


            var availablewalinks = walinks.ToDictionary(p => p._id);
            var currentdeletedwalinks = new List<message_link>();
            foreach (var item in deletedDbmessage_link)
            {
                if (!availablewalinks.ContainsKey(item._id) && !currentdeletedwalinks.Any(p => p._id == item._id))
                {
                    item.IsDeleteData = true;
                    currentdeletedwalinks.Add(item);
                }
            }
            walinks.AddRange(currentdeletedwalinks);
            walinks = walinks.OrderBy(p => p._id).ToList();

            var availablevcards = waMessageVCard.ToDictionary(p => p._id);
            var currentdeletedvcards = new List<message_vcard>();
            foreach (var item in deletedDbmessage_vcard)
            {
                if (!availablevcards.ContainsKey(item._id) && !currentdeletedvcards.Any(p => p._id == item._id))
                {
                    item.IsDeleteData = true;
                    currentdeletedvcards.Add(item);
                }
            }
            waMessageVCard.AddRange(currentdeletedvcards);
            waMessageVCard = waMessageVCard.OrderBy(p => p._id).ToList();

            var availablewavotes = message_Poll_Options.ToDictionary(p => p._id);
            var currentdeletedwavotes = new List<Project.DB.WhatsApp.AndroidEntity.message_poll_option>();
            foreach (var item in deletedDbmessage_vote)
            {
                if (!availablewavotes.ContainsKey(item._id) && !currentdeletedwavotes.Any(p => p._id == item._id))
                {
                    item.IsDeleteData = true;
                    currentdeletedwavotes.Add(item);
                }
            }
            message_Poll_Options.AddRange(currentdeletedwavotes);
            message_Poll_Options = message_Poll_Options.OrderBy(p => p._id).ToList();

            // A recovered media row is added when it has no hash or no live row shares its hash,
            // e.g. a recovered row with hash H is skipped if any live row has H.
            foreach (var item in deletedDbmessage_media)
            {
                if (string.IsNullOrEmpty(item.file_hash) || waMessageMedia.FirstOrDefault(p => p.file_hash?.Equals(item.file_hash) ?? false) == null)
                {
                    // Recovered mime types are cut down to a category, e.g. "image/jpeg" becomes
                    // "image". Missing types come from the file extension or default to
                    // "document"; live rows keep their full mime type.
                    if (string.IsNullOrEmpty(item.mime_type))
                    {
                        Trace.TraceInformation("Whatsapp deleted media file mimetype is null:" + item.file_path);
                        var ext = Path.GetExtension(item.file_path) ?? "";
                        string mimeType;
                        if (_mimeType.TryGetValue(ext, out mimeType))
                        {
                            item.mime_type = mimeType;
                        }
                        else
                        {
                            item.mime_type = "document";
                        }
                    }
                    else if (item.mime_type.Contains("image"))
                    {
                        item.mime_type = "image";
                    }
                    else if (item.mime_type.Contains("audio"))
                    {
                        item.mime_type = "audio";
                    }
                    else if (item.mime_type.Contains("video"))
                    {
                        item.mime_type = "video";
                    }
                    else
                    {
                        item.mime_type = "document";
                    }

                    item.IsDeleteData = true;
                    waMessageMedia.Add(item);
                }
            }

            // These rows are neither flagged nor deduplicated. Lookups by message_row_id use
            // FirstOrDefault, so a live row placed earlier in the list wins.
            waMessageText.AddRange(deletedDbmessage_text);
            waMessageThumbnail.AddRange(deletedDbmessage_thumbnail);
            waMessageLocation.AddRange(deletedDbmessage_location);
        }
        /// <summary>
        /// Extension-to-category map for recovered media without a mime type. Keys are lower case
        /// and the comparer is case-sensitive, so ".JPG" falls through to "document".
        /// </summary>
        Dictionary<string, string> _mimeType = new Dictionary<string, string>()
        {
            { ".jpg","image"},
            { ".webp","image"},
            { ".jpeg","image"},
            { ".png","image"},
            { ".mp4","video"},
            { ".aac","audio"},
            { ".ogg","audio"},
            { ".wav","audio"},
        };

        /// <summary>
        /// Builds WACall objects from recovered call_log rows whose jid is among the recovered jid
        /// rows; the local dbJids hides the field, so live jids are not searched.
        /// </summary>
        List<WACall> AnalysisDeleteCallLog()
        {
            var calls = new List<WACall>();

            var deletedDbcalllog = CreateObject<call_log>();
            var dbJids = CreateObject<jid>();
            foreach (var item in deletedDbcalllog)
            {
                // Calls with no matching recovered jid are skipped.
                var dbJid = dbJids.FirstOrDefault(p => p._id == item.jid_row_id);
                if (dbJid == null)
                {
                    continue;
                }
                // CallDate and Duration keep the raw numbers, converted to double, not GetDateTime
                // values.
                var call = new WACall()
                {
                    BytesReceived = item.bytes_transferred.GetValueOrDefault(),
                    CallDate = SqlFunc.ToDouble(item.timestamp.GetValueOrDefault()),
                    Duration = SqlFunc.ToDouble(item.duration.GetValueOrDefault()),
                    CallResult = item.call_result.GetValueOrDefault(),
                    IsVideo = item.video_call.GetValueOrDefault(),
                    IsIncoming = !item.from_me.GetValueOrDefault(),
                    JidString = dbJid.raw_string,
                    PhoneNumber = dbJid.user,
                    call_id = item.call_id,
                    AndroidData= item,
                };
                calls.Add(call);
            }

            return calls;
        }

        /// <summary>
        /// Builds objects of type T from the recovered CSVs by reflection, matching property names
        /// to column headers exactly. It returns an empty list when neither file exists or has data
        /// rows.
        /// </summary>
        List<T> CreateObject<T>() where T : class
        {
            List<T> objects = new List<T>();
            var type = typeof(T);

            // The main CSV's data columns start at offset 5 and the -wal CSV's at offset 10.
            var sourecs = AnalysisText(type.Name + ".csv", 5);
            var wals = AnalysisText(type.Name + "-wal.csv", 10);

            foreach (var item in wals)
            {
                // A column in both files gets the -wal values appended, e.g. _id [1,2] from the
                // main file and [3] from the -wal file give [1,2,3].
                if (sourecs.ContainsKey(item.Key))
                {
                    sourecs[item.Key].AddRange(item.Value);
                }
                else
                {
                    sourecs.Add(item.Key, item.Value);
                }

            }

            if (sourecs.Count == 0)
            {
                return objects;
            }

            try
            {
                var properties = type.GetProperties();
                // The row count comes from the first column's list alone. If another column list
                // is shorter, column[i] throws, the catch below ends the loop, and only the objects
                // built so far are returned.
                for (int i = 0; i < sourecs.First().Value.Count; i++)
                {
                    // T needs a public parameterless constructor for CreateInstance.
                    var instance = type.Assembly.CreateInstance(type.FullName);
                    foreach (var item in properties)
                    {
                        if (sourecs.TryGetValue(item.Name, out var column))
                        {
                            // An empty cell or the text "null" leaves the property at its default.
                            var text = column[i]?.ToString();
                            if (!string.IsNullOrEmpty(text) && text != "null")
                            {
                                var propertyType = item.PropertyType;
                                // Nullable properties are unwrapped so the type checks below and
                                // Convert.ChangeType work on the underlying type.
                                if (item.PropertyType.Name.Equals("Nullable`1"))
                                {
                                    propertyType = item.PropertyType.GenericTypeArguments[0];
                                }
                                // Byte arrays are set only from "blob:"-prefixed Base64 text;
                                // anything else leaves the property null.
                                if (propertyType == typeof(byte[]))
                                {
                                    if (text.StartsWith("blob:"))
                                    {
                                        var bytes = Convert.FromBase64String(text.Replace("blob:", ""));
                                        item.SetValue(instance, bytes);
                                    }

                                }
                                else if (propertyType == typeof(bool))
                                {
                                    // SQLite keeps booleans as 0 and 1.
                                    bool boolValue;
                                    if (bool.TryParse(text, out boolValue) || text == "0" || text == "1")
                                    {
                                        // "true", "1", "false" and "0" are all accepted, e.g. "0"
                                        // fails TryParse, leaving boolValue false, and is not "1",
                                        // so false is set.
                                        item.SetValue(instance, boolValue || text == "1");
                                    }
                                }
                                else if (propertyType == typeof(int))
                                {
                                    int intValue;
                                    if (int.TryParse(text, out intValue))
                                    {
                                        item.SetValue(instance, intValue);
                                    }
                                }
                                else
                                {
                                    // Other types are parsed with the current culture; a failure
                                    // goes to the catch and ends the loop.
                                    item.SetValue(instance, Convert.ChangeType(text, propertyType));
                                }
                            }
                        }
                    }
                    objects.Add((T)instance);
                }
            }
            catch (Exception ex)
            {
                // A failure is logged; objects built before it are still returned.
                Trace.TraceWarning($"create instance \"{type.Name}\" ex:" + ex.Message);
            }

            Trace.TraceInformation($"create delete <{type.Name}> count: {objects.Count}");
            return objects;
        }

        /// <summary>
        /// 分析纯文本
        /// </summary>
        public Dictionary<string, List<string>> AnalysisText(string fileName, int offset)
        {
            // Reads a CSV from outputDeletePath into a map of column name to values. Columns
            // before offset are ignored, and each non-empty cell is decoded as Base64 UTF-8 text.
            // It returns an empty map for a missing file or a header-only file.
            var dict = new Dictionary<string, List<string>>();
            try
            {
                var csvPath = Path.Combine(outputDeletePath, fileName);
                if (File.Exists(csvPath))
                {
                    var lines = File.ReadAllLines(csvPath);
                    if (lines.Length > 1)
                    {
                        // The header is split on every comma with no quote handling; a repeated
                        // column name keeps one list.
                        var colums = lines[0].Split(new string[] { "," }, StringSplitOptions.None);
                        for (int i = offset; i < colums.Length; i++)
                        {
                            dict[colums[i]] = new List<string>();
                        }

                        for (int i = 1; i < lines.Length; i++)
                        {
                            var values = lines[i].Split(new string[] { "," }, StringSplitOptions.None);
                            var j = offset;
                            foreach (var item in dict)
                            {
                                // Rows shorter than the header get "" for the missing cells,
                                // keeping every column list the same length.
                                if (values.Length <= j)
                                {
                                    j++;
                                    item.Value.Add("");
                                    continue;
                                }

                                var v = values[j++];
                                if (!string.IsNullOrEmpty(v))
                                {
                                    // A decoding error ends parsing in the catch below. Rows read
                                    // up to then are kept, which can leave columns of different
                                    // lengths.
                                    v = Encoding.UTF8.GetString(Convert.FromBase64String(v));
                                }


                                item.Value.Add(v);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(@"analysis """ + fileName + @""" ex: " + ex.Message);
            }


            return dict;
        }
    }
}
