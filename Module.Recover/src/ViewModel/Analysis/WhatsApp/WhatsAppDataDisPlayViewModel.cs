/*
 * Shows recovered WhatsApp data from an Android backup as a tree with message, call and media
 * branches, and passes the user's selection on to the export and restore-to-device flows. On
 * navigation, when the recovery parameter asks for a read, CreateCategory builds the three nodes
 * under the root. LoadData then passes the stored backup path to
 * BackupAndroidTarget_CompleteEvent, which parses the backup into detailModel on a worker thread
 * and fills the media, message and call nodes. Parsing and directory scans run in the background,
 * while each loader builds its tree items inside a main-thread delegate. While messages are
 * walked, CreateDeletedMedia adds deleted attachments to the Media node. OnCommandToPC and
 * OnCommandToDevice group the selected items' OriginalData by category into the shared recovery
 * parameter before they navigate to the switch-function region.
 */
namespace Module.Recover.ViewModel.Analysis.WhatsApp
{
    using CommonServiceLocator;
    using Core.Tracing.Enum;
    using Module.Base.Model;
    using Module.Base.Model.DataDisplayed;
    using Module.Base.Model.DataDisplayed.Data;
    using Module.Base.Model.Parameter;
    using Module.Base.Utilities;
    using Module.Base.ViewModel.CommonControl.DataDisplayed;
    using Module.Recover.Model;
    using PartitionScan.Utilities;
    using Project.AndroidData.Connect;
    using Project.DB.WhatsApp.Model;
    using Project.Enums.Control;
    using Project.Enums.Control.ConfirmWindow;
    using Project.Enums.Data;
    using Prism.Regions;
    using Prism.Services.Dialogs;
    using Resource.Utilities;
    using Service.Export.Model.SocailModel;
    using Service.Google;
    using Service.Google.Model;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Utilities.Config;
    using Utilities.Converts;
    using Utilities.CorrectString;
    using Utilities.ThreadInvoke;
    using Utilities.UnitConversion;
    using Utilities.WPF.Photo;

    /// <summary>
    /// WhatsApp data展示界面ViewModel
    /// </summary>
    public class WhatsAppDataDisPlayViewModel : DataDisplayedViewModel
    {
        #region 字段

        /// <summary>
        /// Read from the Android connection each time the view is navigated to.
        /// </summary>
        private string DeviceIPAndPort { get; set; }

        /// <summary>
        /// Cast of ModuleParameter stored on navigation; the loaders and command handlers read and
        /// write the WhatsApp recovery state through it, so they rely on OnNavigatedToNew having
        /// run first.
        /// </summary>
        private RecoverModuleParameter recoverModuleParameter { get; set; }

        /// <summary>
        /// 数据分析Google接口。
        /// </summary>
        private readonly IGoogle _goolgeRetore;
        /// <summary>
        /// Backup folder recorded only when loading reports success; OnCommandToDevice copies it
        /// back into the recovery parameter, and it stays empty after a failed load.
        /// </summary>
        private string SourcrPath = "";

        /// <summary>
        /// 详细记录
        /// </summary>
        private SocialDetailModel detailModel;

        /// <summary>
        /// Placeholder thumbnail resolved once in the constructor; scanned media items start with
        /// it, and OnLoadAttachment falls back to it when no thumbnail can be built.
        /// </summary>
        private ImageSource defaultPhoto;
        #endregion

        #region 构造函数

        public WhatsAppDataDisPlayViewModel()
        {
            defaultPhoto = GetImageSourceValue("IMG_Chat_Attachment_Default");
            // Resolved through the service locator rather than passed in, so an IGoogle
            // registration has to be available when this view model is constructed.
            _goolgeRetore = ServiceLocator.Current.GetInstance<IGoogle>();
            DataDisplayedRegionName = "Recover_DataDisplayed_WhatsApp";
        }
        #endregion

        #region 路由事件

        /// <summary>
        /// 当界面导航到当前界面时触发。
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public override void OnNavigatedToNew(NavigationContext navigationContext)
        {
            // The load event is reported first, whether or not data is read below.
            ModuleParameter.SubmitAction(EventAction.WhatsAppLoadListener);
            // The cast assumes the module parameter is a RecoverModuleParameter; any other type
            // throws InvalidCastException here.
            recoverModuleParameter = (RecoverModuleParameter)ModuleParameter;

            DeviceIPAndPort = Service.Android.Connection.AndroidConnect.Instance.GetDeviceIpAndPort;

            // Starts with the to-device option hidden; SetSelectionTip also keeps the to-device
            // command disabled.
            IsShowToDevice = false;

            recoverModuleParameter.NavigationBarVM.IsShowBackButton = true;
            recoverModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;


            // The tree is rebuilt and reloaded only when the request is flagged for reading;
            // otherwise the existing categories and items are left as they are.
            if (recoverModuleParameter.whatsAppRecoveryParameter.IsNeedReadData)
            {
                CreateCategory();
                LoadData();
            }
        }

        /// <summary>
        /// Rebuilds the fixed three-node tree. It clears the previous state, names the root after
        /// the connected device, and adds the Message, Call and Media nodes both to the flat
        /// CategoryItems list and as children of CategoryRoot. The loaders later find nodes by
        /// CategoryType with First, so each type has to appear exactly once.
        /// </summary>
        private void CreateCategory()
        {
            ResetProperty();

            CategoryItems.Clear();

            // The null-conditional chain leaves the root name null when no device or device info
            // is available.
            CategoryRoot.CategoryName = Service.Android.Connection.AndroidConnect.Instance.GetDevice?.DeviceInfo?.deviceName;
            //设置短信分区类型
            DataCategoryBase messageCategory = new DataCategoryBase(DataCategory.Message);
            messageCategory.Parent = CategoryRoot;
            //设置call log分区类型
            DataCategoryBase calllogCategory = new DataCategoryBase(DataCategory.Call);
            calllogCategory.Parent = CategoryRoot;
            //设置Media的类型
            DataCategoryBase mediaCategory = new DataCategoryBase(DataCategory.Media);
            mediaCategory.Parent = CategoryRoot;

            // CategoryItems is the list the loaders search, and CategoryRoot.Child gets the same
            // three nodes in the same order.
            CategoryItems.Add(messageCategory);
            CategoryItems.Add(calllogCategory);
            CategoryItems.Add(mediaCategory);


            CategoryRoot.Child.Add(messageCategory);
            CategoryRoot.Child.Add(calllogCategory);
            CategoryRoot.Child.Add(mediaCategory);




            #region 注册左侧树形分区选中切换事件

            // Registered after the new nodes exist, and again on every rebuild of the tree.
            RegistCategorySelectionChangeEvent();

            #endregion
        }


        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData()
        {
            //加载备份数据
            BackupAndroidTarget_CompleteEvent(true, ((RecoverModuleParameter)ModuleParameter).whatsAppRecoveryParameter.BackupPath);
        }

        /// <summary>
        /// 备份1个安卓的应用 完成事件。
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="backupPath"></param>
        private void BackupAndroidTarget_CompleteEvent(bool isSuccess, string backupPath)
        {
            // A false flag skips parsing and only ends the loading state; LoadData always passes
            // true.
            if (isSuccess)
            {
                SourcrPath = backupPath;
                //加载分析过的数据
                FunctionInvoke.InvokeByThread(() =>
                {
                    // Reads the whole backup into chats, calls and related data on the worker
                    // thread; LoadMessage and LoadCallLog below depend on this result, so it must
                    // finish before they run.
                    detailModel = _goolgeRetore.GetAndroidWhatsAppData(backupPath, true);
                    // Runs before LoadMessage because it clears the Media node synchronously; the
                    // deleted media that the message pass adds afterwards are therefore not wiped.
                    LoadMediaFile(backupPath);
                    LoadMessage();
                    LoadCallLog();
                    // The completion callback of LoadMediaFile's own worker also calls
                    // LoadDataFinished.
                    LoadDataFinished();
                });
            }
            else
            {
                // A failed backup still ends the loading state so the view does not keep waiting.
                LoadDataFinished();
            }
        }

        /// <summary>
        /// 加载短信信息。
        /// </summary>
        private void LoadMessage()
        {
            // First throws if there is no Message node, so this relies on CreateCategory having
            // built the tree.
            DataCategoryBase message = CategoryItems.First(j => j.CategoryType == DataCategory.Message);

            // New nodes from CreateCategory start empty, so a fresh load passes this check, while
            // a second call on the same tree returns early.
            if (message.Child.Count > 0)
            {
                return;
            }

            if (detailModel == null)
            {
                return;
            }

            message.Child.Clear();
            // Provisional count taken from the parsed chats; it is replaced with the number of
            // chat items once the main-thread pass has built them.
            message.ItemCount = detailModel.ChatCollection.Count;

            // Items are built inside a main-thread delegate; detailModel is checked again inside
            // because the delegate reads the shared field when it runs.
            FunctionInvoke.InvokeByMainThread(() =>
            {
                if (detailModel != null)
                {
                    // The palette is set before any sender colouring happens in the loop below.
                    ColorPreset = new List<string>() { "#A5B437", "#FF2D74", "#FFC42D", "#2EE477", "#2DB3FF", "#CB2EE4" };

                    // Each chat becomes one DataChat under the Message node, and its kept messages
                    // become DataChat children of that chat item.
                    foreach (SocialChatModel chatGroup in detailModel.ChatCollection)
                    {
                        DataChat groupModel = new DataChat(DataCategory.Message);
                        groupModel.IsDeleted = chatGroup.IsDeletedData;
                        groupModel.ChatTimeString = chatGroup.DateTimeStr;
                        groupModel.Title = chatGroup.ChatTitle;
                        groupModel.ThumbnailImage = chatGroup.IconImage;
                        // The preview text comes from the last message in the list, or from null
                        // when the chat has no messages.
                        groupModel.Descrition = CreateChatDes(chatGroup.IsGroup, chatGroup.MsgList.LastOrDefault());
                        groupModel.Parent = message;
                        groupModel.OriginalData = chatGroup.OriginalData;
                        message.Child.Add(groupModel);

                        if (chatGroup.MsgList.Count > 0)
                        {
                            // Per-chat state: dateIndex holds the last date header emitted, strPre
                            // holds the last sender name shown, and the dictionary keeps one
                            // colour per sender within this chat.
                            string dateIndex = "";
                            Dictionary<string, Brush> messageAccountColors = new Dictionary<string, Brush>();
                            string strPre = "";

                            foreach (SocialMsgModel msgModel in chatGroup.MsgList)
                            {
                                // Trimming writes back into the parsed model, and it lets the next
                                // check drop text messages that contain only whitespace.
                                if (msgModel.MsgText != null)
                                {
                                    msgModel.MsgText = msgModel.MsgText.Trim();
                                }
                                if (msgModel.MsgType == MsgTypeEnum.Text && string.IsNullOrEmpty(msgModel.MsgText))
                                {
                                    continue;
                                }
                                DataChat msg = new DataChat(DataCategory.Message);
                                msg.IsDeleted = msgModel.IsDeletedData;
                                msg.MsgStatus = msgModel.MsgStatus;
                                msg.IsOneself = msgModel.IsSend;
                                msg.MsgType = msgModel.MsgType;
                                msg.Duration = msgModel.Duration;

                                msg.MsgTime = msgModel.MsgDatetime.ToString("HH:mm");
                                // A date text that contains the key marker "MessageDate" is
                                // swapped for its localized resource value; any other date text is
                                // used as returned.
                                string strDate = ConvertDateTime.ConvertDateTimeToDateText(msgModel.MsgDatetime);
                                if (strDate.Contains("MessageDate"))
                                {

                                    strDate = ResourceManager.GetResourceValue(strDate);
                                }
                                // In group chats a sender name is shown only when it differs from
                                // the last shown sender or a new day starts. Example: incoming A,
                                // A, B on one day show names on the first A and on B. Own messages
                                // show no name and reset strPre, so the next incoming message
                                // shows its sender again.
                                if (chatGroup.IsGroup)
                                {
                                    if (msgModel.FromAccountName != strPre || dateIndex != strDate)
                                    {
                                        if (!msg.IsOneself)
                                        {
                                            msg.FromAccountName = msgModel.FromAccountName;
                                            SetMessageAccountColor(msg, messageAccountColors);
                                            strPre = msg.FromAccountName;
                                        }
                                        else
                                        {
                                            strPre = "";
                                        }
                                    }
                                }
                                // The first message of the chat and every change of day carry the
                                // date header; dateIndex is updated only here, after the group
                                // check above has compared it with the previous day.
                                if (string.IsNullOrEmpty(dateIndex) || dateIndex != strDate)
                                {
                                    msg.ChatTimeString = strDate;
                                    dateIndex = strDate;
                                }
                                switch (msgModel.MsgType)
                                {
                                    // Location messages become attachments that carry a map search
                                    // URL built from the media latitude and longitude; a missing
                                    // thumbnail falls back to the location image.
                                    case MsgTypeEnum.Location:
                                    case MsgTypeEnum.LiveLocationStart:
                                        msg.IsAttachment = true;
                                        msg.Location = string.Format("https://www.google.com/maps/search/?api=1&query={0},{1}", msgModel.Media.Latitude, msgModel.Media.Longitude);
                                        msg.Img = ImageHelper.GetBitMapSource(msgModel.MsgThumbnailBytes, 100);
                                        if (msg.Img == null)
                                        {
                                            msg.Img = GetImageSourceValue("IMG_Attachment_location_default");
                                        }
                                        break;
                                    case MsgTypeEnum.Link:
                                        // A link message without link data is skipped completely:
                                        // continue moves to the next message, so no item is added
                                        // and CreateDeletedMedia is not called for it.
                                        if (msgModel.Link == null)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            msg.ShowInfo = new ShowInfoModel()
                                            {
                                                Title = msgModel.Link.Title,
                                                Description = msgModel.Link.Summary,
                                                URL = msgModel.Link.Url,
                                            };
                                            if (!string.IsNullOrEmpty(msgModel.Link.Url))
                                            {
                                                // A placeholder host is kept when the URL cannot be
                                                // parsed, so a malformed link still gets a Domain
                                                // and the failure is only logged as a warning.
                                                Uri uri = new Uri("https://www.google.com");
                                                try
                                                {
                                                    uri = new Uri(msgModel.Link.Url);
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteWarning(string.Format("load uri failed : {0}", ex.Message));
                                                }
                                                msg.ShowInfo.Domain = uri.Host;
                                            }
                                            msg.Img = ImageHelper.GetBitMapSource(msgModel.MsgThumbnailBytes, 100);
                                        }
                                        break;
                                    case MsgTypeEnum.Vote:
                                        msg.VoteDatas = msgModel.VoteAndroidDatas;
                                        break;
                                    case MsgTypeEnum.Contact:

                                        // Contact cards use the contact's icon bytes and fall back
                                        // to the stock contact image when no bitmap can be built.
                                        msg.Img = ImageHelper.GetBitMapSource(msgModel.IconBytes, 48);
                                        if (msg.Img == null)
                                        {
                                            msg.Img = GetImageSourceValue("SVG_WhatsApp_Contact");
                                        }
                                        break;
                                    case MsgTypeEnum.Document:
                                        // A document without media is skipped in the same way as a
                                        // link without data.
                                        if (msgModel.Media == null)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // The extension loses its dot and is upper-cased; for
                                            // example, a media name ending in ".pdf" gives "PDF".
                                            msg.ShowInfo = new ShowInfoModel()
                                            {
                                                Title = msgModel.Media.MediaName,
                                                FileSize = UnitTool.GetFileSizeString(msgModel.Media.FileSize),
                                                Extension = CorrectStringTool.TryGetExtension(msgModel.Media.MediaName).Replace(".", "").ToUpper()
                                            };
                                            // The == operator compares references, so this branch
                                            // runs only when MsgImage is the same ImageSource
                                            // object that GetImageSourceValue returns for the
                                            // unknown-file image; the extension text is then
                                            // copied into FileExtensions.
                                            if (msgModel.MsgImage == GetImageSourceValue("SVG_WhatsAppMessage_File_Unknown"))
                                            {
                                                msg.FileExtensions = msg.ShowInfo.Extension;
                                            }
                                            msg.Img = msgModel.MsgImage;
                                        }
                                        break;
                                    case MsgTypeEnum.Audio:
                                        // An audio message without media is skipped; otherwise the
                                        // shown name is the Android file path without its folder
                                        // or extension.
                                        if (msgModel.Media == null)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            msg.FileName = CorrectStringTool.TryGetFileNameWithoutExtension(msgModel.Media.AndroidData.file_path);
                                            msg.Img = GetImageSourceValue("SVG_WhatsApp_Audio");
                                        }
                                        break;
                                    default:
                                        break;
                                }

                                // Any message that carries an attachment name is marked as an
                                // attachment whatever its type; the default photo image fills Img
                                // only when the switch left it empty.
                                if (!string.IsNullOrEmpty(msgModel.AttachFileName))
                                {
                                    if (msg.Img == null)
                                    {
                                        msg.Img = GetImageSourceValue("SVG_WhatsApp_DefaultPhoto");
                                    }
                                    msg.IsAttachment = true;
                                    msg.AttacmentUrl = msgModel.AttachUri;
                                }
                                // OriginalData carries the parsed message, and it is this object
                                // that the command handlers collect for the Message category.
                                msg.OriginalData = msgModel.OriginalData;
                                msg.MsgText = msgModel.MsgText;
                                msg.Parent = groupModel;
                                // Only messages that were not skipped above reach this point and
                                // are added under their chat item.
                                groupModel.Child.Add(msg);

                                // Runs for each kept message, but it adds a Media item only for
                                // deleted messages that have media.
                                CreateDeletedMedia(msgModel);
                            }
                        }
                    }
                }
                // The count becomes the number of chat items built, which replaces the provisional
                // value.
                message.ItemCount = message.Child.Count;
                message.IsLoadingData = false;
            });
        }

        /// <summary>
        /// Adds the media of a deleted message to the Media node as a DataDocument. The raw
        /// WAMessage in OriginalData must be flagged deleted and carry media, or the method
        /// returns. The message type picks a fallback thumbnail and, for some types, a generated
        /// file name; types that have no file content return without adding anything. The new
        /// item's OriginalData holds the remote URL, the local path, a base64 key and the leading
        /// part of the MIME type.
        /// </summary>
        private void CreateDeletedMedia(SocialMsgModel model)
        {
            WAMessage waMessage = model.OriginalData as WAMessage;
            // The as cast gives null for other data types, so the null-conditional makes both
            // non-WAMessage data and messages that are not deleted exit here.
            if (waMessage?.IsDeleted != true || waMessage.Media == null)
            {
                return;
            }

            DataCategoryBase mediaItem = CategoryItems.First(j => j.CategoryType == DataCategory.Media);
            DataFileBase mediaModel = new DataDocument();
            ImageSource imgSource = null;
            if (model.MsgThumbnailBytes != null)
            {
                imgSource = ImageHelper.GetBitMapSource(model.MsgThumbnailBytes);
            }

            // The file name prefers the parsed media name and falls back to the last segment of
            // the local path.
            string fileName = model.Media?.MediaName;
            if (fileName == null && waMessage.Media.MediaLocalPath != null)
            {
                fileName = Path.GetFileName(waMessage.Media.MediaLocalPath);
            }

            switch (model.MsgType)
            {
                case MsgTypeEnum.Image:
                case MsgTypeEnum.Gif:
                case MsgTypeEnum.Sticker:
                    if (imgSource == null)
                    {
                        imgSource = GetImageSourceValue("IMG_Chat_Attachment_Photo");
                    }
                    break;
                case MsgTypeEnum.Video:
                case MsgTypeEnum.PTV:
                case MsgTypeEnum.Animated_SticJer:
                case MsgTypeEnum.Link_DeviceMatch:
                    // Video-like types without a known name get a random .mp4 name; Guid format
                    // "N" is 32 hex digits, so the name has 36 characters.
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = Guid.NewGuid().ToString("N") + ".mp4";
                    }
                    if (imgSource == null)
                    {
                        imgSource = GetImageSourceValue("IMG_Chat_Attachment_Video");
                    }
                    break;
                case MsgTypeEnum.Audio:
                    // Audio always gets a fresh random .mp3 name, which replaces any name found
                    // above.
                    fileName = Guid.NewGuid().ToString("N") + ".mp3";
                    if (imgSource == null)
                    {
                        imgSource = GetImageSourceValue("IMG_Chat_Attachment_Audio");
                    }
                    break;
                case MsgTypeEnum.Contact:
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = Guid.NewGuid().ToString("N") + ".ogg";
                    }
                    if (imgSource == null)
                    {
                        imgSource = GetImageSourceValue("IMG_Chat_Attachment_Audio");
                    }
                    break;
                case MsgTypeEnum.Contact_newer:
                case MsgTypeEnum.Location:
                case MsgTypeEnum.LiveLocationStart:
                case MsgTypeEnum.UNKNOW:
                case MsgTypeEnum.Link:
                case MsgTypeEnum.Vote:
                    // These types have no file to list, so nothing is added to the Media node.
                    return;
                case MsgTypeEnum.CallType_OUT:
                case MsgTypeEnum.CallType_IN:
                case MsgTypeEnum.Document:
                case MsgTypeEnum.Call:
                    if (imgSource == null)
                    {
                        imgSource = GetImageSourceValue("IMG_Chat_Attachment_Default");
                    }
                    break;
                default:
                    // Any type not listed above is ignored in the same way.
                    return;
            }

            mediaModel.IsDeleted = true;
            mediaModel.Parent = mediaItem;
            mediaModel.FileName = fileName;
            // The item is marked deleted, and its file name is kept hidden.
            mediaModel.IsShowFileName = false;
            mediaModel.ThumbnailImage = imgSource;
            // Only the part before the first ';' is kept as DecryptKeyType; for example,
            // "audio/ogg; codecs=opus" gives "audio/ogg", and a null MimeType gives an empty array
            // and so an empty string.
            string[] splitType = waMessage.Media.MimeType?.Split(new string[] { ";" }, StringSplitOptions.None) ?? new string[0];
            // A missing MediaKey is encoded as an empty byte array, which gives an empty string
            // instead of an exception.
            mediaModel.OriginalData = new MediaModel()
            {
                IsDeleteData = true,
                FileName = mediaModel.FileName,
                DownloadUrl = waMessage.Media.MediaUrl,
                FileType = mediaModel.ItemType,
                Localpath = waMessage.Media.MediaLocalPath,
                DecryptKey = Convert.ToBase64String(waMessage.Media.MediaKey ?? (new byte[0])),
                DecryptKeyType = splitType.Length > 0 ? splitType[0] : "",
            };
            // This method is called from LoadMessage's main-thread delegate, so the Media node is
            // changed on the main thread here.
            mediaItem.ItemCount++;
            mediaItem.Child.Add(mediaModel);
        }

        /// <summary>
        /// 加载通话记录。
        /// </summary>
        private void LoadCallLog()
        {
            // Returns early when the Call node already has items or no data was parsed, the same
            // rule the message loader follows.
            DataCategoryBase call = CategoryItems.FirstOrDefault(j => j.CategoryType == DataCategory.Call);

            if (call.Child.Count > 0)
            {
                return;
            }

            if (detailModel == null)
            {
                return;
            }

            call.Child.Clear();
            // Provisional count of call groups; it is replaced at the end of the main-thread pass.
            call.ItemCount = detailModel.CallCollection.Count;

            // Taken into a local so the main-thread delegate walks the list that was read at this
            // point.
            List<SocialCallGroupModel> CallGroupList = detailModel.CallCollection;
            FunctionInvoke.InvokeByMainThread(() =>
            {
                foreach (SocialCallGroupModel group in CallGroupList)
                {
                    // Groups without calls produce no item, so the final count can be smaller than
                    // the provisional one; for example, 5 groups with 2 of them empty end with a
                    // count of 3.
                    if (group.CallList.Count <= 0)
                    {
                        continue;
                    }


                    // A group item is titled with CallTitle and gets one DataCallLog child for
                    // each call.
                    DataCallLog callGroup = new DataCallLog();
                    callGroup.PhoneNumber = group.CallTitle;
                    callGroup.Parent = call;
                    call.Child.Add(callGroup);

                    foreach (SocialCallModel callModel in group.CallList)
                    {
                        DataCallLog callLog = new DataCallLog(callModel.CallType);
                        callLog.PhoneNumber = callModel.PhoneNumber;
                        callLog.DateTimeString = callModel.DatetimeStr;
                        callLog.Duration = (uint)callModel.Duration;
                        // The whole call model is stored as OriginalData, and this is what the
                        // command handlers collect for the Call category.
                        callLog.OriginalData = callModel;
                        callLog.Parent = callGroup;
                        callGroup.Child.Add(callLog);

                    }
                }
                // The final count is the number of non-empty groups.
                call.ItemCount = call.Child.Count;
                call.IsLoadingData = false;
            });
        }

        /// <summary>
        /// 加载WhatsApp媒体文件
        /// </summary>
        /// <param name="BakcupPath">Path of the bakcup.</param>
        private void LoadMediaFile(string BakcupPath)
        {
            // The Media node is cleared synchronously before the scan starts, so items from a
            // previous load are dropped while the deleted media added later by LoadMessage are
            // kept.
            DataCategoryBase media = CategoryItems.First(j => j.CategoryType == DataCategory.Media);
            media.Child.Clear();

            // Runs as the worker named "LoadWhatsAppMedia", and its completion callback calls
            // LoadDataFinished.
            FunctionInvoke.InvokeByThread(() =>
            {
                // Looks for Media at the backup root first and then under WhatsApp/Media; if
                // neither folder exists the list stays empty, and the node can only end up holding
                // deleted media.
                string filePath = Path.Combine(BakcupPath, "Media");
                if (!Directory.Exists(filePath))
                {
                    filePath = Path.Combine(BakcupPath, "WhatsApp", "Media");
                }

                List<string> paths = new List<string>();
                if (Directory.Exists(filePath))
                {
                    // Recursive scan of every file, done on the worker thread so large folders do
                    // not block the main thread.
                    paths.AddRange(Directory.GetFiles(filePath, "*", SearchOption.AllDirectories));
                }

                // Item objects are created on the main thread, after the whole path list has been
                // gathered.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    foreach (string path in paths)
                    {

                        // The file is checked for existence again in case it disappeared between
                        // the scan and this pass.
                        if (File.Exists(path))
                        {
                            // The extension is classified by the partition tool and mapped to a
                            // display category; unrecognised types map to Document, so every
                            // existing file becomes one of the four item kinds.
                            DataCategory fileType = TransferSupportType(PartitionTool.Instance.MatchFileCategory(Path.GetExtension(path)));
                            DataFileBase file = null;

                            switch (fileType)
                            {
                                case DataCategory.Photo:
                                    file = new DataPhoto();
                                    break;
                                case DataCategory.Video:
                                    file = new DataVideo();
                                    break;
                                case DataCategory.Music:
                                    file = new DataMusic();
                                    break;
                                case DataCategory.Document:
                                    file = new DataDocument();
                                    break;
                                default:
                                    continue;
                            }

                            media.Child.Add(file);
                            file.Parent = media;
                            file.FileName = Path.GetFileName(path);
                            // The item starts with the placeholder image, and its path is kept in
                            // ThumbnailUrl so OnLoadAttachment can build the real thumbnail when
                            // it is needed.
                            file.ThumbnailUrl = path;
                            file.ThumbnailImage = defaultPhoto;
                            file.IsShowFileName = false;
                            // The file is already on disk, so its local path serves as both
                            // DownloadUrl and Localpath.
                            file.OriginalData = new MediaModel()
                            {
                                FileName = Path.GetFileName(path),
                                DownloadUrl = path,
                                Localpath = path,
                                FileType = file.ItemType
                            };
                        }
                    }
                    media.IsLoadingData = false;
                    // The count is taken from the node's children at this point and not from the
                    // scanned paths, so any deleted items already present are counted too.
                    media.ItemCount = media.Child.Count;
                    // Selection-change handling is raised for the Media node once it has been
                    // filled.
                    OnSelectCategoryChanged(media);
                });

            }, "LoadWhatsAppMedia", null, result => LoadDataFinished());
        }

        /// <summary>
        /// 根据服务层获取的文件类型转UI层显示的文件类型。
        /// </summary>
        /// <param name="fileType"></param>
        /// <returns></returns>
        private DataCategory TransferSupportType(Core.PartitionScan.Enum.FileType fileType)
        {
            // BackupOther is only the initial value; every branch overwrites it, and types outside
            // the four known ones become Document. Example: Audio maps to Music.
            DataCategory category = DataCategory.BackupOther;
            switch (fileType)
            {
                case Core.PartitionScan.Enum.FileType.Photo:
                    category = DataCategory.Photo;
                    break;
                case Core.PartitionScan.Enum.FileType.Audio:
                    category = DataCategory.Music;
                    break;
                case Core.PartitionScan.Enum.FileType.Video:
                    category = DataCategory.Video;
                    break;
                case Core.PartitionScan.Enum.FileType.Document:
                    category = DataCategory.Document;
                    break;
                default:
                    category = DataCategory.Document;
                    break;
            }
            return category;
        }

        #endregion

        #region 递交到电脑的后续操作实现
        /// <summary>
        /// 递交到电脑的后续操作实现
        /// </summary>
        public override void OnCommandToPC()
        {
            // The click is tracked with the selected category before the registration check, so it
            // is reported even when the check stops the export.
            ModuleParameter.SubmitAction(EventAction.ExtractListener, TrackingLableType.WhatsAppRecover, new object[]
            {
                "Click",
                GetTrackingOfSelectCategory(),
            });
            // Export stops here when CheckIsRegisted returns false for the extract page and this
            // device number.
            if (!CheckIsRegisted(PageType.Extract, recoverModuleParameter.DeviceRecoverParameter.DeviceNumber))
            {
                return;
            }

            // When this configuration flag is set, navigation goes straight to the switch-function
            // region without the confirmation dialog.
            bool isSwitchAlertShow = ConfigTool.Instance.GetValueOfSecondNode<bool>(CRootKey.Recover, CSecondNodeKey.SwitchFunctionAlertShow);

            recoverModuleParameter.IsToDevice = false;
            // The parsed backup is shared with the next step through the recovery parameter.
            recoverModuleParameter.whatsAppRecoveryParameter.socialDetailModel = detailModel;

            List<DataItemBase> allItems = new List<DataItemBase>();
            allItems.AddRange(GetSelectData(false));
            Dictionary<DataCategory, List<object>> transferData = new Dictionary<DataCategory, List<object>>();
            // All four file kinds share the Photo key, while messages and calls each get their own
            // key holding their OriginalData objects; for example, two selected photos and one
            // video give three entries under Photo.
            transferData.Add(DataCategory.Photo, allItems.Where(j => j.ItemType == DataCategory.Photo || j.ItemType == DataCategory.Music || j.ItemType == DataCategory.Video || j.ItemType == DataCategory.Document).Select(j => j.OriginalData).ToList());
            transferData.Add(DataCategory.Message, allItems.Where(j => j.ItemType == DataCategory.Message).Select(j => j.OriginalData).ToList());
            transferData.Add(DataCategory.Call, allItems.Where(j => j.ItemType == DataCategory.Call).Select(j => j.OriginalData).ToList());

            // TransferData is stored before either branch runs, so the switch-function step can
            // read it in both cases.
            recoverModuleParameter.whatsAppRecoveryParameter.TransferData = transferData;

            if (isSwitchAlertShow)
            {
                RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.Recover_SwitchFunction);
            }
            else
            {
                // The dialog opens only when at least one item is selected; with an empty
                // selection nothing further happens.
                if (allItems.Any() || allItems.Any(j => j.Child.Count > 0))
                {
                    DialogParameters parameter = new DialogParameters();
                    parameter.Add(DialogWindowParameter.TransferData.ToString(), transferData);

                    DialogWindowResult dialogResult = OpenDialogWindowNew(DialogWindowName.RecoverSwitch, parameter);
                    if (dialogResult.Result)
                    {
                        // The Message key is added above, so this check passes after every
                        // confirmation; the PdfTip dialog then appears only when the configuration
                        // value contains "pdf" and CheckEdge returns false.
                        if (transferData.ContainsKey(DataCategory.Message))
                        {
                            string pdfNotShowStr = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Recover, CSecondNodeKey.WhatsAppPDFTipsShow);
                            if (pdfNotShowStr != null && pdfNotShowStr.Contains("pdf") && !CheckEdge())
                            {
                                OpenDialogWindow(DialogWindowName.PdfTip);
                                // Checked again after the tip dialog; if the executable is still
                                // missing, the export stops with a warning and does not navigate.
                                if (!CheckEdge())
                                {
                                    WriteWarning("not installed edge");
                                    return;
                                }
                            }
                        }
                        RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.Recover_SwitchFunction);
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether an executable exists at a fixed relative path under Program Files; on
        /// 64-bit Windows it looks in the x86 Program Files folder, and on 32-bit Windows in the
        /// normal one.
        /// </summary>
        private bool CheckEdge()
        {
            string specialPath = Path.Combine(Environment.GetFolderPath(Environment.Is64BitOperatingSystem ? Environment.SpecialFolder.ProgramFilesX86 : Environment.SpecialFolder.ProgramFiles), "Microsoft\\Edge\\Application\\msedge.exe");

            return File.Exists(specialPath);
        }

        #endregion
        #region 递交到设备的后续操作实现
        /// <summary>
        /// 递交到设备的后续操作
        /// </summary>
        public override void OnCommandToDevice()
        {
            // Here the registration check runs before tracking, the opposite order from
            // OnCommandToPC, so a failed check reports no click.
            if (!CheckIsRegisted(PageType.RecoverDevice, recoverModuleParameter.DeviceRecoverParameter.DeviceNumber))
            {
                return;
            }

            ModuleParameter.SubmitAction(EventAction.ToDeviceListener, TrackingLableType.WhatsAppRecover, new object[]
            {
                "Click",
                GetTrackingOfSelectCategory(),
            });
            // The loaded backup folder goes to the restore step; detailModel is copied only when
            // parsing produced one, and any earlier value is left otherwise.
            recoverModuleParameter.whatsAppRecoveryParameter.BackupPath = SourcrPath;
            recoverModuleParameter.IsToDevice = true;
            if (detailModel != null)
            {
                recoverModuleParameter.whatsAppRecoveryParameter.socialDetailModel = detailModel;
            }

            DialogWindowResult result = OpenDialogWindowNew(DialogWindowName.RecoverDeviceSelect);
            if (result.Result)
            {
                IDialogParameters parameter = result.Parameters;
                // The device picked in the select dialog is stored as _currentDevice before the
                // selection is read.
                recoverModuleParameter.whatsAppRecoveryParameter._currentDevice = parameter.GetValue<AdbDevice>(DialogWindowParameter.AdbDevice.ToString());
                List<DataItemBase> allItems = new List<DataItemBase>();
                allItems.AddRange(GetSelectData(false));
                // With nothing selected, a confirmation window is shown and the flow ends without
                // navigating.
                if (allItems.Count == 0)
                {
                    OpenConfirmationWindow(GetResourceValue("Not_Connect_Device_Dialog_Title"), ConfirmWindowButtonType.YesAndNo);
                    return;
                }
                Dictionary<DataCategory, List<object>> transferData = new Dictionary<DataCategory, List<object>>();
                // Uses the same grouping as the export: file kinds go under Photo, and calls and
                // messages go under their own keys.
                transferData.Add(DataCategory.Photo, allItems.Where(j => j.ItemType == DataCategory.Photo || j.ItemType == DataCategory.Music || j.ItemType == DataCategory.Video || j.ItemType == DataCategory.Document).Select(j => j.OriginalData).ToList());
                transferData.Add(DataCategory.Call, allItems.Where(j => j.ItemType == DataCategory.Call).Select(j => j.OriginalData).ToList());
                transferData.Add(DataCategory.Message, allItems.Where(j => j.ItemType == DataCategory.Message).Select(j => j.OriginalData).ToList());

                recoverModuleParameter.whatsAppRecoveryParameter.TransferData = transferData;

                // When messages are selected, a hint dialog for the chosen device must be
                // confirmed before navigating; without messages, navigation happens at once.
                if (transferData[DataCategory.Message].Any())
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        DialogParameters parameterDialog = new DialogParameters();
                        parameterDialog.Add(DialogWindowParameter.CurrentDevice.ToString(), recoverModuleParameter.whatsAppRecoveryParameter._currentDevice);
                        DialogWindowResult dialogResult = OpenDialogWindowNew(DialogWindowName.RecoverDeviceHint, parameterDialog);
                        if (dialogResult.Result)
                        {
                            RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.Recover_SwitchFunction);
                        }
                    });
                }
                else
                {
                    RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.Recover_SwitchFunction);
                }
            }
        }
        #endregion

        #region 移动到垃圾桶的后续操作实现
        /// <summary>
        /// 移动到垃圾桶的后续操作
        /// </summary>
        public override void OnCommandToTrash()
        {
        }
        #endregion
        /// <summary>
        /// After the base click handling, the extract switch-function region is navigated to its
        /// switch-function view.
        /// </summary>
        public override void OnItemsClickCommand(object obj)
        {
            base.OnItemsClickCommand(obj);
            RequestNavigate(RegionNames.Extract_SwitchFunction, NavigationName.Extract_SwitchFunction);
        }

        /// <summary>
        /// After the base has set the selection tip, the to-device command is switched off again.
        /// </summary>
        public override void SetSelectionTip()
        {
            base.SetSelectionTip();

            IsToDeviceEnabled = false;
        }

        /// <summary>
        /// After the base back handling, the recover switch-function region returns to the recover
        /// home view.
        /// </summary>
        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.Recover_Home);
        }

        /// <summary>
        /// Loads what an item needs when asked to. File items build a thumbnail from ThumbnailUrl
        /// on the main thread, and chat items marked as attachments are passed to LoadAttachment.
        /// Other kinds get only the base handling.
        /// </summary>
        protected override void OnLoadAttachment(DataItemBase data)
        {
            base.OnLoadAttachment(data);

            switch (data.ItemType)
            {
                case DataCategory.Photo:
                case DataCategory.Music:
                case DataCategory.Video:
                case DataCategory.Document:
                    DataFileBase fileData = data as DataFileBase;

                    FunctionInvoke.InvokeByMainThread(() =>
                    {

                        BitmapImage image = GetThumbnail(fileData.ThumbnailUrl);

                        // When the thumbnail cannot be built, an existing image is kept and the
                        // placeholder is used only if none is set; a thumbnail that is built
                        // always replaces the current image.
                        if (image == null && fileData.ThumbnailImage == null)
                        {
                            fileData.ThumbnailImage = defaultPhoto;
                        }
                        else if (image != null)
                        {
                            fileData.ThumbnailImage = image;
                        }
                    });
                    break;
                case DataCategory.Message:
                    DataChat chatData = data as DataChat;
                    // Only chat items marked as attachments in LoadMessage, such as locations and
                    // messages with an attachment name, load their attachment.
                    if (chatData != null && chatData.IsAttachment)
                    {
                        LoadAttachment(chatData);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
