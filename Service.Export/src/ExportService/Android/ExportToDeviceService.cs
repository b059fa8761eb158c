/*
 * Exports the selected data categories to an Android device in two phases, files first and then
 * structured records. OnStartExport turns file-like items into UploadFileModel trees and converts
 * chats, calendars, contacts and call logs into device models. Files go one of two ways. When the
 * export is PC to Android, they are sent straight over HTTP (or installed with adb). When the
 * source is an Apple or Android device, they are first downloaded into a local per-category cache,
 * then packed with bsdtar, pushed with adb, extracted on the device and announced to its media
 * scanner. The records are then serialized one category at a time and uploaded through
 * HttpRestore. All phases share counter fields that feed one 0–100 progress value, with the file
 * part scaled by 1 minus otherDataProgressProportion.
 */
using Core.AndroidSupport.Communicate;
using Core.AndroidSupport.Communicate.Restore;
using calriVio.HttpLib;
using Google.Protobuf;
using CalrivioLib.Parsers.Photo;
using GarviVo.Parsers.iTunesDB;
using Project.Enums.Data;
using Service.Android.Device;
using Service.Apple;
using Service.Export.ExportService;
using Service.Export.ExportService.Android.DataConvert;
using Service.Export.Enums;
using SqliteDAO.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Utilities;
using Utilities.AppTool;
using Utilities.CorrectString;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.ThreadOperation;
using Utilities.UnitConversion;

namespace Service.Export.ExportService.Android
{
    public class ExportToDeviceService : ExportBase
    {
        /// <summary>
        /// Share of the 0–100 progress scale kept for the record upload phase: 0 when no record
        /// categories were selected, 0.2 otherwise. Every file-phase progress formula is multiplied
        /// by (1 - this value).
        /// </summary>
        private double otherDataProgressProportion;
        /// <summary>
        /// Share of the file phase given to downloading into the local cache. It is set to 0.4 only
        /// before the cache-and-push path runs and stays 0 for direct uploads.
        /// </summary>
        private double downloadProgressProportion = 0;
        /// <summary>
        /// Target folder on the device, set only by the PC-to-Android constructor. GetSavePath
        /// rewrites it in place so that it ends in "/" and has no "/storage/emulated/0/" prefix.
        /// </summary>
        private string _parentPathInDevice;
        /// <summary>
        /// Serial of the source device. DownloadFromApple uses it to find the Apple device, and
        /// DownloadFromAndroid uses it to look up the source IP.
        /// </summary>
        private string _sourceNumber;

        /// <summary>
        /// Unique local folder created by DownloadFileV2, with one subfolder per category name.
        /// OnStartExport deletes it after both phases.
        /// </summary>
        private string downloadCachePath;

        /// <summary>
        /// Indicate the entry of export to device.
        /// </summary>
        private EExportType _exportType;

        /// <summary>
        /// When no parent path is set, GetSavePath places each file directly under this folder
        /// instead of the default category folder.
        /// </summary>
        public string SelectedAlbumPath { get; set; }
        /// <summary>
        /// Sets only target, data and mode. Source serial and parent path stay null, so GetSavePath
        /// falls back to SelectedAlbumPath or the default root.
        /// </summary>
        public ExportToDeviceService(string deviceNumber, Dictionary<DataCategory, List<object>> data, EExportType exportType)
        {
            _deviceNumber = deviceNumber;
            _exportData = data;
            _exportType = exportType;
        }

        /// <summary>
        /// Overload that also stores the source serial, which the Apple and Android download paths
        /// need to reach the source device.
        /// </summary>
        public ExportToDeviceService(string sourceNumber, string deviceNumber, Dictionary<DataCategory, List<object>> data, EExportType exportType)
        {
            _sourceNumber = sourceNumber;
            _deviceNumber = deviceNumber;
            _exportData = data;
            _exportType = exportType;
        }

        /// <summary>
        /// other -> android for wechat attachments export
        /// </summary>
        /// <param name="deviceNumber"></param>
        /// <param name="data"></param>
        /// <param name="parentPathInDevice"></param>
        public ExportToDeviceService(string deviceNumber, Dictionary<DataCategory, List<object>> data, string parentPathInDevice)
        {
            // The mode is fixed to PCToAndroid, so string entries are handled as local file paths
            // and the given folder overrides the default save location.
            _deviceNumber = deviceNumber;
            _exportData = data;
            _exportType = EExportType.PCToAndroid;
            _parentPathInDevice = parentPathInDevice;
        }
        /// <summary>
        /// Sorts each selected category into file uploads, converted records, or both. It then runs
        /// the file phase before the record phase, because the record progress starts where the
        /// file share ends. Performance is ignored silently; categories not listed are only logged
        /// as errors.
        /// </summary>
        protected override void OnStartExport()
        {
            Dictionary<DataCategory, Object> otherInfo = new Dictionary<DataCategory, Object>();
            ConvertBase convert;
            List<UploadFileModel> files = new List<UploadFileModel>();
            StringBuilder strCategories = new StringBuilder();
            strCategories.Append($"to device type: {_exportType}, category: ");
            foreach (var data in _exportData)
            {
                strCategories.Append($"{data.Key}, ");
                switch (data.Key)
                {
                    case DataCategory.Photo:
                    case DataCategory.Document:
                    case DataCategory.Picture:
                    case DataCategory.WhatsAppAttachment:
                    case DataCategory.ShareChatAttDoc:
                    case DataCategory.ShareChatAttPic:
                    case DataCategory.App:
                    case DataCategory.Apk:
                    case DataCategory.Ringtone:
                    case DataCategory.Download:
                    case DataCategory.MusicVoice:
                    case DataCategory.Audiobook:
                    case DataCategory.Vcard:
                    case DataCategory.Voice:
                    case DataCategory.Video:
                    case DataCategory.Music:
                        // Each item becomes an UploadFileModel. Items that CreateExportFile
                        // rejects are dropped here.
                        files.AddRange(CreateExportFiles(data));
                        break;
                    case DataCategory.Performance:
                        break;
                    case DataCategory.Chat:
                        // Chat is the one category handled both ways: its messages become records
                        // and its attachments become file uploads.
                        convert = new ConvertChat();
                        otherInfo.Add(data.Key, convert.ConvertToExportToDeviceModel(data.Value));
                        files.AddRange(CreateExportFiles(data));
                        break;
                    case DataCategory.Calendar:
                        convert = new ConvertCalendar();
                        otherInfo.Add(data.Key, convert.ConvertToExportToDeviceModel(data.Value));
                        break;
                    case DataCategory.Contact:
                    case DataCategory.SimContact:
                        convert = new ConvertContact();
                        otherInfo.Add(data.Key, convert.ConvertToExportToDeviceModel(data.Value));
                        break;
                    case DataCategory.CallHistory:
                        convert = new ConvertCallLog();
                        otherInfo.Add(data.Key, convert.ConvertToExportToDeviceModel(data.Value));
                        break;
                    default:
                        WriteError($"{data.Key} is not support to analysis while transfer");
                        break;
                }
            }
            WriteInfo(strCategories.ToString());

            // Example: contacts plus photos selected gives 0.2, so files fill 0–80 and contacts
            // 80–100. Photos alone give 0, so files fill 0–100.
            otherDataProgressProportion = otherInfo.Count == 0 ? 0 : 0.2;

            UploadFiles(files);

            // Moves the bar to the end of the file share even if files were skipped, failed or
            // absent, so the record phase starts from a known point.
            OnExportProgressChangedEvent((1 - otherDataProgressProportion) * 100);

            UploadInfo(otherInfo);

            // Runs after both phases, so cached downloads stay available until the last record is
            // sent.
            DirectoryTool.DeleteFolder(downloadCachePath);
        }

        /// <summary>
        /// Walks one category's items in order. Null results from CreateExportFile are left out, so
        /// the returned list can be shorter than the input.
        /// </summary>
        private List<UploadFileModel> CreateExportFiles(KeyValuePair<DataCategory, List<object>> data)
        {
            var files = new List<UploadFileModel>();
            foreach (var one in data.Value)
            {
                UploadFileModel file = CreateExportFile(data.Key, one);
                if (file != null)
                {
                    files.Add(file);
                }
            }
            return files;
        }

        /// <summary>
        /// Builds one upload model from an item, choosing the mapping by export mode and then by
        /// runtime type. Apple mode accepts Track, NewPhoto and SMSChatModel. Other modes accept
        /// media, document, app, album, SMS chat and, in PC mode only, local path strings. Any
        /// other type is logged as a warning and returns null.
        /// </summary>
        private UploadFileModel CreateExportFile(DataCategory category, Object data)
        {
            UploadFileModel uploadFileModel = new UploadFileModel();
            uploadFileModel.Category = category;
            uploadFileModel.Data = data;
            if (_exportType == EExportType.AppleToAndroid)
            {
                // Only the listed media types get the track extension appended to the cleaned
                // title; any other media type keeps the cleaned title alone as its file name.
                if (data is Track track)
                {
                    switch (track.MediaType)
                    {
                        case MediaType.Audio:
                        case MediaType.AudioBook:
                        case MediaType.Movie:
                        case MediaType.MusicVideo:
                        case MediaType.Podcast:
                        case MediaType.TVShow:
                            uploadFileModel.FileName = CorrectStringTool.CorrectFileName(track.Title) + track.Extension;
                            break;
                        default:
                            uploadFileModel.FileName = CorrectStringTool.CorrectFileName(track.Title);
                            break;
                    }
                    // The same track path serves as download and phone path; DownloadFromApple
                    // reads PhonePath. For the Audiobook category the size comes from BookSize
                    // instead of FileSize.
                    uploadFileModel.DownloadUrl = track.FilePath;
                    uploadFileModel.PhonePath = track.FilePath;
                    uploadFileModel.FileSize = category == DataCategory.Audiobook ? track.BookSize : track.FileSize.ByteCount;
                }
                else if (data is NewPhoto photo)
                {
                    // PhonePath is exported first. DownloadUrls keeps the thumbnail file and the
                    // thumbnail directory as fallbacks, which DownloadFromApple tries in that
                    // order when the main export leaves no file.
                    uploadFileModel.FileName = CorrectStringTool.CorrectFileName(photo.FileName);
                    uploadFileModel.DownloadUrl = photo.FilePath;
                    uploadFileModel.PhonePath = photo.FilePath;
                    uploadFileModel.FileSize = photo.FileSize;
                    uploadFileModel.DownloadUrls.Add(photo.ThumFilePath);
                    uploadFileModel.DownloadUrls.Add(photo.ThumbnailImageDirectory);
                }
                else if (data is SMSChatModel smsChat)
                {
                    // The chat becomes an album whose children are attachment details. The parent
                    // itself is never uploaded; only its children are.
                    uploadFileModel.IsAlbum = true;
                    foreach (var msgModel in smsChat.MsgModelList)
                    {
                        if (msgModel.AttachmentList != null && msgModel.AttachmentList.Count > 0)
                        {
                            uploadFileModel.IsAlbum = true;
                            foreach (var attachmentModel in msgModel.AttachmentList)
                            {
                                if (attachmentModel.AttachDetailList != null && attachmentModel.AttachDetailList.Count > 0)
                                {
                                    foreach (var attachDetailModel in attachmentModel.AttachDetailList)
                                    {
                                        var attachChildUploadFileModel = new UploadFileModel();
                                        attachChildUploadFileModel.Category = category;
                                        attachChildUploadFileModel.Data = attachDetailModel;
                                        // Child files are named from the attachment part id plus
                                        // ".bin". DownloadFromApple copies them from DownloadUrl
                                        // into the local mms folder.
                                        attachChildUploadFileModel.FileName = $"{attachmentModel.APartId}.bin";
                                        attachChildUploadFileModel.DownloadUrl = attachDetailModel.AttachFilePath;
                                        uploadFileModel.Child.Add(attachChildUploadFileModel);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    WriteWarning("apple data type<" + data.GetType().Name + "> is not support to transfer");
                    return null;
                }
            }
            else
            {
                if (data is IMBMedia media)
                {
                    uploadFileModel.FileName = media.MName;
                    uploadFileModel.DownloadUrl = media.MDownloadUrl;
                    uploadFileModel.PhonePath = media.MUrl;
                    uploadFileModel.FileSize = media.MSize;
                }
                else if (data is IMBDocument document)
                {
                    uploadFileModel.FileName = document.DName;
                    uploadFileModel.DownloadUrl = document.DDownloadUrl;
                    uploadFileModel.PhonePath = document.DUrl;
                    uploadFileModel.FileSize = document.DFileSize;
                }
                else if (data is IMBApp imbApp)
                {
                    // The app name gets ".apk" appended so the downloaded package has a usable
                    // file name.
                    uploadFileModel.FileName = imbApp.AName + ".apk";
                    uploadFileModel.DownloadUrl = imbApp.ADownloadUrl;
                    uploadFileModel.PhonePath = imbApp.AUrl;
                    uploadFileModel.FileSize = imbApp.ASize;
                }
                else if (data is IMBAlbum album)
                {
                    // Data is cleared on the album parent so that only the photos are recorded as
                    // results. Each child photo takes the album's category and a precomputed
                    // device save path.
                    uploadFileModel.Data = null;
                    uploadFileModel.AlbumName = album.AName;
                    uploadFileModel.IsAlbum = true;
                    foreach (IMBAlbum.Types.Photo photo in album.Photo)
                    {
                        var child = new UploadFileModel() { Category = category, FileName = photo.PName, DownloadUrl = photo.PDownloadUrl, PhonePath = photo.PUrl, FileSize = photo.PSize, Data = photo, UploadSavePath = GetSavePath(photo.PName, category) };
                        uploadFileModel.Child.Add(child);
                    }
                }
                else if (_exportType == EExportType.PCToAndroid && data is String sPath)
                {
                    // A missing local file is recorded as SourceFileIsEmpty and dropped before any
                    // upload is attempted.
                    if (!File.Exists(sPath))
                    {
                        ResultDataManager.Instance.Record(TransmissionType.pc2iDevice, EnumTransferResult.SourceFileIsEmpty, sPath);
                        return null;
                    }
                    uploadFileModel.FileName = Path.GetFileName(sPath);
                    // UploadSavePath is the device destination. SavePath is the local source that
                    // the direct upload reads for PC exports.
                    uploadFileModel.UploadSavePath = GetSavePath(Path.GetFileName(sPath), category);
                    uploadFileModel.FileSize = new FileInfo(sPath).Length;
                    uploadFileModel.SavePath = sPath;
                }
                else if (data is IMBSMSChat imbSmsChat)
                {
                    // Every attachment of every message becomes a child of one album entry,
                    // carrying its URL as both download and phone path.
                    uploadFileModel.IsAlbum = true;
                    foreach (var smsMessage in imbSmsChat.SmsMessage)
                    {
                        if (smsMessage.Attachment != null && smsMessage.Attachment.Count > 0)
                        {
                            foreach (var attachment in smsMessage.Attachment)
                            {
                                var attachChildUploadFileModel = new UploadFileModel();
                                attachChildUploadFileModel.Category = category;
                                attachChildUploadFileModel.Data = attachment;
                                attachChildUploadFileModel.FileName = $"{attachment.APartId}.bin";
                                attachChildUploadFileModel.DownloadUrl = attachment.AUrl;
                                attachChildUploadFileModel.PhonePath = attachment.AUrl;
                                attachChildUploadFileModel.FileSize = attachment.ASize;
                                // With the Chat category, GetSavePath returns the app's mms cache
                                // folder followed by the attachment's ACl value.
                                attachChildUploadFileModel.UploadSavePath = GetSavePath(attachment.ACl, category);
                                uploadFileModel.Child.Add(attachChildUploadFileModel);
                            }
                        }
                    }
                }
                else
                {
                    WriteWarning("data type<" + data.GetType().Name + "> is not support to transfer");
                    return null;
                }
            }
            return uploadFileModel;
        }

        /// <summary>
        /// Builds the device path for one file in this order of precedence. Chat always goes to a
        /// fixed mms cache folder. Otherwise the parent path gives a path relative to it,
        /// SelectedAlbumPath comes next, and the default is
        /// /storage/emulated/0/&lt;root&gt;/&lt;sub&gt;/name. Example: Picture "a.jpg" with nothing
        /// set gives ".../&lt;root&gt;/Photos/a.jpg", while Video uses the enum name "Video" as the
        /// subfolder.
        /// </summary>
        private string GetSavePath(string fileName, DataCategory category)
        {
            string rootFolderName = "DroidKit";
            string childFolderName = "";
            switch (category)
            {
                case DataCategory.Picture:
                    childFolderName = "Photos";
                    break;
                case DataCategory.Chat:
                    {
                        return "/storage/emulated/0/Android/data/com.calrivio.droidkit/cache/mms/" + fileName;
                    }
                default:
                    childFolderName = category.ToString();
                    break;
            }

            // Runs after the Chat return, so the leading dot is removed only from non-chat names;
            // ".nomedia" becomes "nomedia".
            if (!string.IsNullOrEmpty(fileName) && fileName.StartsWith("."))
            {
                fileName = fileName.Substring(1);
            }
            // Example: "/storage/emulated/0/Download" becomes "Download/" and the result is
            // "Download/a.txt". The field is rewritten, but later calls find the slash present and
            // the prefix gone, so the value stays stable.
            if (!_parentPathInDevice.IsNullOrEmpty())
            {
                if (!_parentPathInDevice.EndsWith("/"))
                {
                    _parentPathInDevice += "/";
                }
                _parentPathInDevice = _parentPathInDevice.Replace("/storage/emulated/0/", "");
                rootFolderName = _parentPathInDevice + fileName;
            }
            else if (!string.IsNullOrEmpty(SelectedAlbumPath))
            {
                rootFolderName = $"{SelectedAlbumPath}/{fileName}";
            }
            else
            {
                rootFolderName = "/storage/emulated/0/" + rootFolderName + "/" + childFolderName + "/" + fileName;
            }
            return rootFolderName;
        }

        /// <summary>
        /// Sends each record category as its own serialized IMBDevice file through HttpRestore.
        /// Each pass counts successes, removes the temp file and advances uploaded for the progress
        /// handler. An empty dictionary, a permission callback returning false, or a skip ends it
        /// before any connection.
        /// </summary>
        private void UploadInfo(Dictionary<DataCategory, Object> info)
        {
            if (info.Count == 0)
            {
                return;
            }
            // Only an explicit false aborts; a null callback or true lets the upload proceed.
            if (RequestDevicePermission?.Invoke(_deviceNumber) == false)
            {
                WriteWarning("request device permission return false");
                return;
            }
            // Checked before connecting, so a skip requested during the file phase ends the record
            // phase here.
            CheckThread();
            if (IsSkip)
            {
                return;
            }

            // Kept in a field so that OnCurretnThreadSkiped can tell this client to stop.
            string ip = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(_deviceNumber);
            restore = new HttpRestore(ip, true);
            restore.UploadProgressEvent += Restore_UploadProgressEvent;
            string cachePath = ApplicationTool.GetApplicationCachePath();
            string infoPath = "";
            string infoTempPath = "";
            int fileCount = 0;

            // The category count, used as the denominator in Restore_UploadProgressEvent.
            this.total = info.Count;
            foreach (var d in info)
            {
                OnExportCategoryEvent(d.Key);
                CheckThread();
                if (IsSkip)
                {
                    return;
                }
                int timeoutMs = 60000;
                // A fresh message per category, so each uploaded file holds only that category's
                // records.
                IMBDevice imbDevice = new IMBDevice();
                // The converted value must be a List<object>, or this cast throws
                // InvalidCastException.
                List<object> list = (List<object>)d.Value;
                switch (d.Key)
                {
                    case DataCategory.Chat:
                        {
                            // The relative name begins with a backslash so that it can be appended
                            // to the cache path. The cache folder and name are also passed to
                            // UploadInfo separately.
                            infoPath = "\\Messages.list";
                            infoTempPath = cachePath + infoPath;
                            var sList = list.OfType<IMBSMSChat>().ToList();
                            // fileCount counts the inner records (messages, events, contacts, call
                            // entries). It sets both the timeout and the success count.
                            fileCount = sList.Sum(p => p.SmsMessage.Count);
                            sList.ForEach(p =>
                            {
                                imbDevice.SmsChat.Add(p);
                            });
                        }
                        break;
                    case DataCategory.Calendar:
                        {
                            infoPath = "\\Calendar.list";
                            infoTempPath = cachePath + infoPath;
                            var sList = list.OfType<IMBCalendarAccount>().ToList();
                            fileCount = sList.Sum(p => p.Event.Count);
                            sList.ForEach(p =>
                            {
                                imbDevice.Account.Add(p);
                            });
                        }
                        break;
                    // Both contact categories write the same Contacts.list file.
                    case DataCategory.Contact:
                    case DataCategory.SimContact:
                        {
                            infoPath = "\\Contacts.list";
                            infoTempPath = cachePath + infoPath;
                            var sList = list.OfType<IMBContact>().ToList();
                            fileCount = sList.Count;
                            sList.ForEach(p =>
                            {
                                imbDevice.Contact.Add(p);
                            });
                        }
                        break;
                    case DataCategory.CallHistory:
                        {
                            infoPath = "\\CallLogs.list";
                            infoTempPath = cachePath + infoPath;
                            var sList = list.OfType<IMBCallContact>().ToList();
                            fileCount = sList.Sum(p => p.History.Count);
                            sList.ForEach(p =>
                            {
                                imbDevice.CallContact.Add(p);
                            });
                        }
                        break;
                }
                // One minute per started hundred records. Example: 250 messages give Ceiling(2.5)
                // = 3, so 180000 ms.
                timeoutMs *= (int)Math.Ceiling(fileCount / 100.0);
                // Any leftover file at the temp path is removed before the new bytes are written.
                FileTool.DeleteFile(infoTempPath);
                FileTool.SaveFile(infoTempPath, imbDevice.ToByteArray());
                // Only a true result adds the category's record count to the success total; a
                // failure adds nothing.
                if (restore.UploadInfo("", d.Key, cachePath, infoPath, timeoutMs))
                {
                    ResultDataManager.Instance.AddSuccessCount(fileCount);
                }
                FileTool.DeleteFile(infoTempPath);
                // Incremented whether or not the upload succeeded, so progress keeps moving
                // through the categories.
                this.uploaded++;
            }
        }

        /// <summary>
        /// Maps HttpRestore's per-category percent into the record share at the top of the progress
        /// scale.
        /// </summary>
        private void Restore_UploadProgressEvent(string name, double percent)
        {
            // Example: with 1 of 4 categories done, the current one at 50%, and a 0.2 share, the
            // result is 80 + (1 + 0.5) / 4 * 100 * 0.2 = 87.5.
            double progress = (1 - otherDataProgressProportion) * 100 + (this.uploaded + percent / 100) / total * 100 * otherDataProgressProportion;
            OnExportProgressChangedEvent(progress);
        }

        /// <summary>
        /// Adds up counts and sizes before choosing a route. An album counts its children and their
        /// sizes, and any other entry counts as 1. totalCount becomes the denominator for every
        /// file-phase progress formula that follows.
        /// </summary>
        private void UploadFiles(List<UploadFileModel> files)
        {
            if (files.Count == 0)
            {
                return;
            }
            this.totalCount = 0;
            this.totalSize = 0;
            foreach (var child in files)
            {
                this.totalCount += child.IsAlbum ? child.Child.Count : 1;
                if (child.IsAlbum)
                {
                    child.Child.ForEach(p =>
                    {
                        totalSize += p.FileSize;
                    });
                }
                else
                {
                    totalSize += child.FileSize;
                }
            }
            string ip = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(_deviceNumber);

            if (ip.IsNullOrEmpty()) //提供Android设备ip则表示允许传输文件 否则只传输数据
            {
                // Without an IP nothing is sent, and each leaf file, including every album child,
                // is recorded as Failed.
                foreach (UploadFileModel child in files)
                {
                    if (child.IsAlbum)
                    {
                        child.Child.ForEach(p =>
                        {
                            ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Failed, p.Data);
                        });
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Failed, child.Data);
                    }
                }
            }
            else
            {
                // The total size is written to the log only.
                WriteInfo("download files, total size: " + UnitTool.GetFileSizeString((long)totalSize, 2));
                switch (_exportType)
                {
                    case EExportType.AppleToAndroid: //当为AndroidToAndroid/AppleToAndroid模式时，需要先将文件保存到本地，再以PC端为中转导出到安卓 修复微信引起的无法覆盖写入Android/data下的文件的问题
                    case EExportType.AndroidToAndroid:
                        // Downloading takes the first 40% of the scale; packing, pushing and
                        // extracting share what remains of the file part.
                        downloadProgressProportion = 0.4;
                        UploadFileToDeviceV2(files);
                        break;
                    default:
                        // PC exports, and any other mode not listed, upload directly to the
                        // device's IP.
                        UploadFileToDeivce(ip, files);
                        break;
                }
            }
        }

        /// <summary>
        /// 直连上传文件到安卓设备
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="files"></param>
        private void UploadFileToDeivce(string ip, List<UploadFileModel> files)
        {
            // Items are sent one at a time over this client. Once a skip is seen, the loop keeps
            // going but records each remaining item as Skipped instead of sending it.
            HttpRestore http = new HttpRestore(ip, true);
            http.UploadProgressEvent += Http_UploadProgressEvent;
            foreach (UploadFileModel child in files)
            {
                CheckThread();
                if (IsSkip)
                {
                    if (child.IsAlbum)
                    {
                        child.Child.ForEach(d => ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Skipped, d.Data));
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Skipped, child.Data);
                    }
                }
                else
                {
                    OnExportCategoryEvent(child.Category);
                    if (child.IsAlbum)
                    {
                        foreach (var albumFile in child.Child)
                        {
                            OnExportItemNameEvent(albumFile.FileName);
                            // Album children are sent from PhonePath to their precomputed
                            // UploadSavePath. Each child is counted and recorded on its own.
                            if (http.UploadFile(albumFile.PhonePath, albumFile.UploadSavePath))
                            {
                                ResultDataManager.Instance.AddSuccessCount(1);
                                ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Success, albumFile.Data);
                            }
                            else
                            {
                                ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Failed, albumFile.Data);
                            }
                            // Counters advance even after a failure, so progress still reaches the
                            // end of the file share.
                            this.exportedCount++;
                            this.exportedSize += albumFile.FileSize;
                            // Example: 5 of 20 files done with a 0.2 record share gives 0.8 * 5 /
                            // 20 * 100 = 20.
                            OnExportProgressChangedEvent((1 - otherDataProgressProportion) * this.exportedCount / totalCount * 100);
                        }
                    }
                    else
                    {
                        OnExportItemNameEvent(child.FileName);
                        bool result;
                        // APKs are installed with adb rather than copied. The item's Data is
                        // passed as text, so it must render as a path that adb can read.
                        if (child.Category == DataCategory.Apk)
                        {
                            result = InstallApp(child.Data.ToString());
                        }
                        else if (_exportType == EExportType.PCToAndroid)
                        {
                            // A PC source reads the local SavePath and uses the three-argument
                            // overload with an empty first argument.
                            result = http.UploadFile("", child.SavePath, child.UploadSavePath);
                        }
                        else
                        {
                            result = http.UploadFile(child.PhonePath, child.UploadSavePath);
                        }
                        if (result)
                        {
                            ResultDataManager.Instance.AddSuccessCount(1);
                        }
                        else
                        {
                            ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Failed, child.Data);
                        }
                        this.exportedCount++;
                        this.exportedSize += child.FileSize;
                        OnExportProgressChangedEvent((1 - otherDataProgressProportion) * this.exportedCount / totalCount * 100);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the bundled adb.exe from the application folder to install the package on this
        /// device's serial. Success means the combined stdout and stderr contain "Success"; any
        /// exception reaches the caller.
        /// </summary>
        private bool InstallApp(string url)
        {
            try
            {
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                var startInfo = new ProcessStartInfo(Path.Combine(baseDirectory, "adb.exe"), $"-s \"{_deviceNumber}\" install \"{url}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    WorkingDirectory = baseDirectory
                };
                string output;
                using (Process process = Process.Start(startInfo))
                {
                    // Reading stderr asynchronously while stdout is read to its end keeps either
                    // pipe from filling up and stalling the process.
                    var errorReading = process.StandardError.ReadToEndAsync();
                    output = process.StandardOutput.ReadToEnd() + errorReading.Result;
                    process.WaitForExit();
                }
                Trace.TraceInformation(output);
                if (output.Contains("Success"))
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Called by HttpRestore with the current file's percent, so the bar moves smoothly between
        /// whole-file steps.
        /// </summary>
        private void Http_UploadProgressEvent(string name, double percent)
        {
            // Example: 3 of 10 files done, the current file at 50%, and a 0.2 share gives 0.8
            // * 3.5 / 10 * 100 = 28%.
            OnExportProgressChangedEvent((1 - otherDataProgressProportion) * (exportedCount + percent / 100) / totalCount * 100);
        }

        /// <summary>
        /// Runs a command line in cmd.exe and returns stdout followed by stderr. The "&amp;exit"
        /// separator runs exit whether or not the command succeeded.
        /// </summary>
        public string ExecuteCmd(string cmd)
        {
            Process p = new Process()
            {
                StartInfo =
                {
                    FileName = "cmd.exe",
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
                }
            };
            //启动cmd.exe
            p.Start();
            //输入cmd命令
            p.StandardInput.WriteLine(cmd + "&exit");
            p.StandardInput.AutoFlush = true;
            //cmd命令后添加exit以保证cmd执行完后自动退出
            var errorReading = p.StandardError.ReadToEndAsync();
            // stdout is read synchronously while stderr is read in the background, so neither
            // stream blocks the other.
            string output = p.StandardOutput.ReadToEnd();
            Trace.TraceInformation(output);
            string error = errorReading.Result;
            if (!string.IsNullOrEmpty(error))
            {
                Trace.TraceInformation(error);
            }
            p.WaitForExit();
            p.Close();
            // The returned text joins stdout and stderr with no separator between them.
            return output + error;
        }

        /// <summary>
        /// 下载到本地再导出到android
        /// </summary>
        /// <param name="files"></param>
        private void UploadFileToDeviceV2(List<UploadFileModel> files)
        {
            // Downloads everything into category folders, then runs each folder through pack,
            // push, extract, media refresh and tar removal. utype names the current stage so that
            // HandleProcessMessage can turn command output into progress.
            DownloadFileV2(files);
            if (!IsSkip)
            {
                OnExportProgressChangedEvent(downloadProgressProportion * 100);
            }
            // Each subfolder is a category named by GetCategoryName, and each becomes one archive.
            string[] dirs = Directory.GetDirectories(downloadCachePath);
            // dirCount and exportedDir split the post-download share evenly between folders.
            dirCount = dirs.Count();
            string currentDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var dir in dirs)
            {
                // The leaf file count is taken before packing and later added to the success
                // count.
                var dirFiles = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                WriteInfo("upload <" + dir + ">");
                CheckThread();
                if (IsSkip)
                {
                    break;
                }
                // Denominator for the per-file progress lines during packing and extraction.
                totalFileCount = Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Count();
                string tarPath = Path.Combine(currentDir, @"bsdtar.exe");
                string name = Path.GetFileName(dir);
                // Changing into the cache folder first makes the archive hold relative
                // "./<name>/..." entries. These extract on the device into <sendPath>/<name>.
                var cmd = $@"cd /d ""{downloadCachePath}"" && ""{tarPath}"" cvf ""{dir}.tar"" "".\{name}"" ";
                utype = 1;
                currentFileIndex = 0;
                WriteInfo("package <" + name + ">");
                SyncCmdExcute(cmd);
                CheckThread();
                if (IsSkip)
                {
                    break;
                }
                // A missing archive is logged and the folder passed over. The continue also
                // bypasses the tar cleanup and the exportedDir increment.
                if (!File.Exists(dir + ".tar"))
                {
                    WriteInfo("package tar of <" + dir + "> failed");
                    continue;
                }
                WriteInfo("send <" + name + ".tar>");
                // Prefix for every adb call: the quoted bundled adb path plus "-s" and the target
                // serial.
                var adbCmd = "\"" + String.Format(Path.Combine(currentDir, @"adb.exe") + "\" -s {0} ", _deviceNumber);
                string sendPath = "/sdcard/";
                // The Camera folder lands under /sdcard/DCIM. The mms folder goes into the app's
                // data cache folder, which is created first with a 3-second limit. Any other
                // folder goes to /sdcard.
                if (name == GetCategoryName(DataCategory.Photo))
                {
                    sendPath += "DCIM/";
                }
                else if (name == GetCategoryName(DataCategory.Chat))
                {
                    sendPath = "/storage/emulated/0/Android/data/com.calrivio.droidkit/cache/";
                    cmd = adbCmd + " shell mkdir /storage/emulated/0/Android/data/com.calrivio.droidkit/cache/";
                    SyncCmdExcute(cmd, 3);
                }
                // push -p reports percentages. ADB_TRACE makes adb print trace lines, from which
                // HandleProcessMessage adds up written bytes when no percent appears. The byte
                // counters are reset and the archive size is the total.
                cmd = $@"set ADB_TRACE=rwx && {adbCmd} push -p ""{downloadCachePath}/{name}.tar"" {sendPath}";
                utype = 2;
                currentFileIndex = 0;
                currentFileLength = 0;
                totalFileLength = new FileInfo(dir + ".tar").Length;
                SyncCmdExcute(cmd);
                CheckThread();
                if (!IsSkip)
                {
                    WriteInfo("unpackage <" + name + ".tar>");
                    // Extracts verbosely on the device, so every extracted path is printed and
                    // counted for stage 3 progress.
                    cmd = $@"set ADB_TRACE=0 && {adbCmd} shell ""cd {sendPath} && tar xvf {name}.tar""";
                    utype = 3;
                    currentFileIndex = 0;
                    SyncCmdExcute(cmd);
                    CheckThread();
                    if (!IsSkip)
                    {
                        utype = 4;
                        WriteInfo("refresh device");
                        // Broadcasts a media-mounted intent, then asks the device's HTTP service
                        // to rescan the extracted folder. The success count is added only when no
                        // skip happened during any step.
                        cmd = $@"{adbCmd} shell am broadcast android.intent.action.MEDIA_MOUNTED";
                        SyncCmdExcute(cmd);
                        CheckThread();
                        if (!IsSkip)
                        {
                            var httpFiles = new HttpFiles(AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(_deviceNumber));
                            httpFiles.RefreshMedia(String.Format("{0}/{1}", sendPath, name));
                            ResultDataManager.Instance.AddSuccessCount(dirFiles.Length);
                        }
                    }
                }
                // Cleanup runs whether or not a skip happened after the push. The device archive
                // is removed with a 5-second limit, then the local one.
                utype = 5;
                WriteInfo("delete <" + name + ".tar>");
                cmd = $@"{adbCmd} shell ""cd {sendPath} && rm -rf {name}.tar""";
                SyncCmdExcute(cmd, 5);
                FileTool.DeleteFile(dir + ".tar");
                exportedDir++;
                // Example: 2 of 4 folders done with a 0.4 download share and a 0.2 record share
                // gives (0.4 + 0.5 * 0.4) * 100 = 60.
                OnExportProgressChangedEvent((downloadProgressProportion + (exportedDir / dirCount) * (1 - downloadProgressProportion - otherDataProgressProportion)) * 100);
            }
        }

        private void DownloadFileV2(List<UploadFileModel> files)
        {
            // The folder name comes from the hash of a new GUID, so each run gets its own
            // subfolder under the application cache.
            this.downloadCachePath = Path.Combine(ApplicationTool.GetApplicationCachePath(), Guid.NewGuid().GetHashCode().ToString());
            Directory.CreateDirectory(downloadCachePath);
            if (_exportType == EExportType.AppleToAndroid)
            {
                // Only Apple and Android sources are downloaded; for any other mode the folder
                // stays empty.
                DownloadFromApple(downloadCachePath, files);
            }
            else if (_exportType == EExportType.AndroidToAndroid)
            {
                DownloadFromAndroid(downloadCachePath, files);
            }
        }

        /// <summary>
        /// Copies files from the source Apple device into folder. It recurses for albums with
        /// isCreateRootFolder false, so photos land in an album subfolder and are not nested in a
        /// second category folder. downloaded advances per attempted file to drive progress.
        /// </summary>
        private void DownloadFromApple(string folder, List<UploadFileModel> files, bool isCreateRootFolder = true)
        {
            List<UploadFileModel> uploadFileModels = new List<UploadFileModel>();
            uploadFileModels.AddRange(files);
            AppleDevice device = AppleDeviceManager.Instance.GetAppleDevice(_sourceNumber);
            // Per-file copy progress from the device is forwarded while this call runs. The
            // handler is detached at the end.
            device.ECopySignleFileProgress += Device_ECopySignleFileProgress;
            int successCount = 0;
            for (int i = 0; i < uploadFileModels.Count; i++)
            {
                UploadFileModel child = files[i];
                OnExportCategoryEvent(child.Category);
                CheckThread();
                // Once skipped, each remaining item, including all album children, is recorded as
                // Skipped instead of being copied.
                if (IsSkip)
                {
                    if (child.IsAlbum)
                    {
                        child.Child.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Skipped, p.Data));
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Skipped, child.Data);
                    }
                }
                else
                {
                    string savePath = folder;
                    if (isCreateRootFolder)
                    {
                        savePath = Path.Combine(folder, GetCategoryName(child.Category));
                    }
                    Directory.CreateDirectory(savePath);
                    if (child.IsAlbum)
                    {
                        if (child.Child.Count != 0)
                        {
                            string fileSavePath = "";
                            if (child.Category == DataCategory.Chat)
                            {
                                foreach (var subFile in child.Child)
                                {
                                    // Chat attachments are plain local copies from their
                                    // DownloadUrl into the category folder, not exports through
                                    // the device.
                                    fileSavePath = Path.Combine(savePath, subFile.FileName);
                                    FileTool.CopyFile(subFile.DownloadUrl, fileSavePath);
                                }
                            }
                            else
                            {
                                fileSavePath = Path.Combine(savePath, child.AlbumName);
                                // Album photos go into a subfolder named after the album and are
                                // copied by a recursive call.
                                DownloadFromApple(fileSavePath, child.Child.OfType<UploadFileModel>().ToList(), false);
                            }
                        }
                    }
                    else if (string.IsNullOrEmpty(child.FileName))
                    {
                        ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.SourceFileNameIsEmpty, child.Data);
                    }
                    else
                    {
                        OnExportItemNameEvent(child.FileName);
                        string shortFileName = CorrectStringTool.TryGetFileName(child.FileName);
                        string ext = CorrectStringTool.TryGetExtension(child.FileName);
                        string targetFileName = Path.Combine(savePath, child.FileName);
                        int index = 1;
                        while (File.Exists(targetFileName))
                        {
                            // Name clashes get a counter. Example: when "a.jpg" exists, the file
                            // becomes "a(1).jpg", then "a(2).jpg".
                            targetFileName = Path.Combine(savePath, $"{shortFileName}({index++}){ext}");
                        }


                        bool isBook = false;
                        // Audiobook items whose phone path ends in .epub or .ibooks go through
                        // ExportBook with their size; all others use ExportFile.
                        if (child.Category == DataCategory.Audiobook)
                        {
                            string extension = CorrectStringTool.TryGetExtension(child.PhonePath)?.ToLower();
                            if (extension == ".epub" || extension == ".ibooks")
                            {
                                isBook = true;
                            }
                        }

                        if (isBook)
                            device.ExportBook(child.PhonePath, targetFileName, child.FileSize);
                        else
                            device.ExportFile(child.PhonePath, targetFileName);

                        // Success is judged by whether the target file exists, not by a return
                        // value. If it is missing, the fallback URLs are tried in order until one
                        // produces the file.
                        if (!File.Exists(targetFileName))
                        {
                            foreach (var thumFileName in child.DownloadUrls)
                            {
                                device.ExportFile(thumFileName, targetFileName);
                                if (File.Exists(targetFileName))
                                {
                                    break;
                                }
                            }
                            if (!File.Exists(targetFileName))
                            {
                                Trace.TraceInformation("export <" + child.PhonePath + "> failed");
                                ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.ExportFailed, child.Data);
                            }
                            else
                            {
                                child.SavePath = targetFileName;
                                successCount++;
                            }
                        }
                        else
                        {
                            child.SavePath = targetFileName;
                            successCount++;
                        }
                        // Counts failures as well, so download progress reaches its share even
                        // when files fail.
                        downloaded++;
                    }
                }
            }
            WriteInfo($"download apple file result: total: {files.Count}, success: {successCount}");
            device.ECopySignleFileProgress -= Device_ECopySignleFileProgress;
        }

        /// <summary>
        /// Example: 3 files done, the current one at 50%, 10 in total and a 0.4 share give (3.5 /
        /// 10) * 100 * 0.4 = 14.
        /// </summary>
        private void Device_ECopySignleFileProgress(double percent)
        {
            double progress = (downloaded + percent / 100.0) / totalCount * 100 * downloadProgressProportion;
            OnExportProgressChangedEvent(progress);
        }

        /// <summary>
        /// Android-to-Android counterpart of DownloadFromApple. It fetches each file over HTTP from
        /// the source device's IP, with the same category folders, album recursion and name-clash
        /// handling. Without a source IP, every item is recorded as Failed and nothing is fetched.
        /// </summary>
        private void DownloadFromAndroid(string folder, List<UploadFileModel> files, bool isCreateRootFolder = true)
        {
            List<UploadFileModel> uploadFileModels = new List<UploadFileModel>();
            uploadFileModels.AddRange(files);
            string ip = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(_sourceNumber);
            if (ip.IsNullOrEmpty())
            {
                foreach (UploadFileModel child in files)
                {
                    if (child.IsAlbum)
                    {
                        child.Child.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Failed, p.Data));
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Failed, child.Data);
                    }
                }
                return;
            }

            // A new Downloader is made for each call, including each album's recursive call, each
            // reporting to the same progress handler.
            Downloader downloader = new Downloader();
            downloader.DownloadingCallback += Downloader_DownloadingCallback;
            int successCount = 0;
            for (int i = 0; i < files.Count; i++)
            {
                UploadFileModel child = files[i];
                OnExportCategoryEvent(child.Category);
                CheckThread();
                if (IsSkip)
                {
                    // The downloader is stopped on a skip, and each remaining item is then
                    // recorded as Skipped.
                    downloader?.Stop();
                    if (child.IsAlbum)
                    {
                        child.Child.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Skipped, p.Data));
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Skipped, child.Data);
                    }
                }
                else
                {
                    string savePath = folder;
                    if (isCreateRootFolder)
                    {
                        savePath = Path.Combine(folder, GetCategoryName(child.Category));
                    }
                    Directory.CreateDirectory(savePath);
                    if (child.IsAlbum)
                    {
                        if (child.Child.Count != 0)
                        {
                            string albumSavePath = "";
                            if (child.Category == DataCategory.Chat)
                            {
                                // Chat attachments go straight into the category folder; other
                                // albums get a subfolder named after the album.
                                albumSavePath = savePath;
                            }
                            else
                            {
                                albumSavePath = Path.Combine(savePath, child.AlbumName);
                            }
                            DownloadFromAndroid(albumSavePath, child.Child.OfType<UploadFileModel>().ToList(), false);
                        }
                    }
                    else if (string.IsNullOrEmpty(child.FileName))
                    {
                        ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.SourceFileNameIsEmpty, child.Data);
                    }
                    else
                    {
                        OnExportItemNameEvent(child.FileName);
                        string shortFileName = CorrectStringTool.TryGetFileName(child.FileName);
                        string ext = CorrectStringTool.TryGetExtension(child.FileName);
                        string targetFileName = Path.Combine(savePath, child.FileName);
                        int index = 1;
                        while (File.Exists(targetFileName))
                        {
                            targetFileName = Path.Combine(savePath, $"{shortFileName}({index++}){ext}");
                        }
                        bool exportState = false;
                        try
                        {
                            exportState = downloader.Download("http://" + ip + child.DownloadUrl, targetFileName, child.FileSize);
                        }
                        catch (Exception ex)
                        {
                            // A thrown error is only logged as a warning and counts as a failed
                            // download.
                            Trace.TraceWarning("download from <" + child.DownloadUrl + "> ex: " + ex.Message);
                        }
                        if (!exportState)
                        {
                            ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.ExportFailed, child.Data);
                        }
                        else
                        {
                            child.SavePath = targetFileName;
                            successCount++;
                        }
                        downloaded++;
                    }
                }
            }
            WriteInfo($"download android file result: total: {files.Count}, success: {successCount}");
        }

        /// <summary>
        /// Same formula as the Apple copy progress, fed by the downloader's percent for the current
        /// file.
        /// </summary>
        private void Downloader_DownloadingCallback(object sender, DownloadingInfoEventArgs e)
        {
            double progress = (downloaded + e.CurrentProgressInPercent / 100.0f) / totalCount * 100 * downloadProgressProportion;
            OnExportProgressChangedEvent(progress);
        }

        /// <summary>
        /// 只作创建文件夹使用
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        private string GetCategoryName(DataCategory category)
        {
            // These names serve both as local cache subfolders and as the folder names that
            // extraction creates on the device. UploadFileToDeviceV2 matches the Camera and mms
            // names to pick their destinations. Photo and Picture share Camera, Music and Voice
            // share Music, and Audiobook falls into Documents.
            string categoryName = "";
            switch (category)
            {
                case DataCategory.Photo:
                case DataCategory.Picture:
                    categoryName = "Camera";
                    break;
                case DataCategory.Document:
                    categoryName = "Documents";
                    break;
                case DataCategory.Download:
                    categoryName = "Download";
                    break;
                case DataCategory.Video:
                    categoryName = "Movies";
                    break;
                case DataCategory.Music:
                case DataCategory.Voice:
                    categoryName = "Music";
                    break;
                case DataCategory.Ringtone:
                    categoryName = "Ringtones";
                    break;
                case DataCategory.Vcard:
                    categoryName = "Archives";
                    break;
                case DataCategory.App:
                    categoryName = "Apks";
                    break;
                case DataCategory.Chat:
                    categoryName = "mms";
                    break;
                default:
                    categoryName = "Documents";
                    break;
            }
            return categoryName;
        }

        /// <summary>
        /// Runs a command chain in a new cmd.exe and streams each output and error line to
        /// HandleProcessMessage. The process is kept in _currentProcess so that a skip can kill it.
        /// A positive waitSeconds bounds the wait, and the process is closed even if that time runs
        /// out. Otherwise it waits without limit.
        /// </summary>
        public void SyncCmdExcute(string cmd, int waitSeconds = -1)
        {
            // Reset for each command and set by any stderr line, including adb trace lines.
            isCMDError = false;
            Trace.TraceInformation($"restore android cmd: {cmd}");
            _currentProcess = new Process();
            _currentProcess.StartInfo.CreateNoWindow = true;
            _currentProcess.StartInfo.FileName = "cmd.exe";
            _currentProcess.StartInfo.UseShellExecute = false;
            _currentProcess.StartInfo.RedirectStandardError = true;
            _currentProcess.OutputDataReceived += Process_OutputDataReceived;
            _currentProcess.ErrorDataReceived += Process_ErrorDataReceived;
            _currentProcess.StartInfo.RedirectStandardInput = true;
            _currentProcess.StartInfo.RedirectStandardOutput = true;
            _currentProcess.Start();

            // The trailing exit closes the shell, so that WaitForExit can return once the command
            // chain completes; closing its input ends it too when a failed command skips the exit.
            _currentProcess.StandardInput.WriteLine(cmd + " && exit");
            _currentProcess.StandardInput.Close();
            // Asynchronous line reading starts after input is closed. Lines then arrive on
            // thread-pool threads while this thread waits.
            _currentProcess.BeginOutputReadLine();
            _currentProcess.BeginErrorReadLine();
            if (waitSeconds > 0)
            {
                _currentProcess.WaitForExit(waitSeconds * 1000);
            }
            else
            {
                _currentProcess.WaitForExit();
            }
            _currentProcess.Close();
        }

        /// <summary>
        /// Every stderr line marks the command as having produced errors and is then handled like
        /// normal output.
        /// </summary>
        private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            isCMDError = true;
            HandleProcessMessage(sender, e.Data, true);
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            HandleProcessMessage(sender, e.Data, false);
        }

        /// <summary>
        /// Logs each line, then turns it into a fraction of the current stage: files counted
        /// (stages 1 and 3) or bytes pushed (stage 2). Null or empty lines, such as the
        /// end-of-stream null, are ignored.
        /// </summary>
        private void HandleProcessMessage(object sender, string msg, bool isError)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            if (isError)
            {
                // Error lines are logged only while the process is still running.
                if (!(sender as Process).HasExited)
                {
                    WriteInfo("handle cmd error msg: " + msg);
                }

            }
            else
            {
                WriteInfo("handle cmd msg: " + msg);
            }

            double progress = 0;
            switch (utype)
            {
                // Counts bsdtar verbose lines for files; entries ending in "/" are directories and
                // are not counted.
                case 1:
                    //a ./Camera/test.mp4
                    if (msg.StartsWith("a ./") && !msg.EndsWith("/"))
                    {
                        currentFileIndex++;
                        progress = currentFileIndex / totalFileCount;
                    }
                    break;
                case 2:
                    //[ 13%]
                    var match = Regex.Match(msg, "[0-9]{1,3}%");
                    if (match?.Success == true)
                    {
                        if (double.TryParse(match.Value.Replace("%", ""), out double value))
                        {
                            progress = value / 100;
                        }
                    }
                    else
                    {
                        // Fallback for adb trace lines: the len= value of each matching DATA write
                        // is added to the bytes pushed. Example: len=65536 against a 262144-byte
                        // archive gives 0.25.
                        if (msg.Contains("[truncated]") && msg.Contains("writex") && msg.Contains("DATA"))
                        {
                            string lenStr = msg.Split(' ').FirstOrDefault(s => s.StartsWith("len="));
                            if (lenStr != null)
                            {
                                if (double.TryParse(lenStr.Split('=')[1], out double value))
                                {
                                    currentFileLength += value;
                                }
                            }
                        }
                        progress = currentFileLength / totalFileLength;
                    }
                    break;
                case 3:
                    //./Camera/test.mp4
                    if (msg.StartsWith("./") && !msg.EndsWith("/"))
                    {
                        currentFileIndex++;
                        progress = currentFileIndex / totalFileCount;
                    }
                    break;
            }
            // Each folder is split into three equal stages, and progress is capped at 1 within a
            // stage. Example: push at 0.5 with 1 of 4 folders done, download share 0.4 and record
            // share 0.2 gives val 1.5, pp 0.375, and (0.4 + 0.4 * 0.375) * 100 = 55.
            if (utype <= 3 && progress != 0)
            {
                var val = ((utype - 1) + Math.Min(1, progress)) / 3 + exportedDir;
                var pp = val / dirCount;
                OnExportProgressChangedEvent((downloadProgressProportion + (1 - downloadProgressProportion - otherDataProgressProportion) * pp) * 100);
            }

        }

        /// <summary>
        /// The shell from the latest SyncCmdExcute call, kept so that the skip handler can kill it.
        /// </summary>
        private Process _currentProcess;
        /// <summary>
        /// Supplied by the caller before the record phase. A false result for the device serial
        /// cancels the record upload.
        /// </summary>
        public Func<string, bool> RequestDevicePermission;
        /// <summary>
        /// Record-phase progress: the category count and how many categories are finished.
        /// </summary>
        private double total = 0;
        private double uploaded = 0;
        /// <summary>
        /// Files attempted by the download stage, the numerator for download progress.
        /// </summary>
        private double downloaded = 0;
        private HttpRestore restore;
        /// <summary>
        /// Byte totals for the file phase; totalSize is written to the log before files are sent.
        /// </summary>
        private double totalSize = 0;
        private double exportedSize = 0;
        /// <summary>
        /// Whole-file counters stored as doubles so that the progress divisions stay fractional.
        /// </summary>
        private double totalCount = 0;
        private double exportedCount = 0;
        /// <summary>
        /// Folder counters for the pack-and-push stage, also kept as doubles for fractional
        /// progress.
        /// </summary>
        private double dirCount;
        private double exportedDir;
        /// <summary>
        /// Per-folder file counters, reset before packing and before extraction.
        /// </summary>
        private double totalFileCount;
        private double currentFileIndex;
        /// <summary>
        /// Archive size and bytes seen in adb trace lines during the push stage.
        /// </summary>
        private double totalFileLength;
        private double currentFileLength;
        /// <summary>
        /// Current stage of the pack-and-push path: 1 pack, 2 push, 3 extract, 4 refresh, 5 delete.
        /// Only 1 to 3 produce progress.
        /// </summary>
        private int utype = 0;
        private bool isCMDError = false;

        /// <summary>
        /// Kills a shell that is still running so that a blocked WaitForExit returns, and ignores
        /// errors such as the process exiting first. It then marks the skip as handled and tells
        /// the record client to stop without sending a request.
        /// </summary>
        public override void OnCurretnThreadSkiped(ThreadHandle handle)
        {
            try
            {
                if (_currentProcess != null)
                {
                    if (!_currentProcess.HasExited)
                    {
                        _currentProcess.Kill();
                    }
                }
            }
            catch (Exception)
            {
            }

            handle.IsHandled = true;
            restore?.SkipThreadWithoutRequest();
        }
        /// <summary>
        /// Maps a path to the first category whose list has an entry contained in the lower-cased
        /// extension, in dictionary enumeration order. Example: ".docx" contains "doc" and maps to
        /// Document. An unknown extension is logged and returns None.
        /// </summary>
        public static DataCategory GetFileType(string path)
        {
            string ext = CorrectStringTool.TryGetExtension(path);
            foreach (var item in SupportFiles)
            {
                if (!string.IsNullOrEmpty(item.Value.FirstOrDefault(p => ext.ToLower().Contains(p))))
                {
                    return item.Key;
                }
            }
            Trace.TraceWarning($"<{path}>'s format is not support");
            return DataCategory.None;
        }

        /// <summary>
        /// Builds a file-dialog filter such as "(*.zip)|*.zip" from the category's extensions
        /// joined with ";". A category not in the table throws KeyNotFoundException from the
        /// indexer.
        /// </summary>
        public static string GetSelectFileFilter(DataCategory fileType)
        {
            StringBuilder filterText = new StringBuilder();
            var values = new List<string>(SupportFiles[fileType]);
            if (values.Count == 0)
            {
                filterText.Append("(*.*)|*.*");
            }
            for (int i = 0; i < values.Count; i++)
            {
                filterText.Append("*." + values[i]);
                if (i < values.Count - 1)
                {
                    filterText.Append(";");
                }
            }
            return $"({filterText})|{filterText}";
        }

        /// <summary>
        /// Extensions are lower-case and have no dot. App and Apk share "apk", and Music and
        /// MusicVoice share one list, so GetFileType returns whichever key it reaches first.
        /// </summary>
        private static Dictionary<DataCategory, List<string>> SupportFiles = new Dictionary<DataCategory, List<string>>()
        {
            { DataCategory.App, new List<string>(){"apk"} },
            { DataCategory.Apk, new List<string>(){"apk"} },
            { DataCategory.Contact, new List<string>(){"vcf"} },
            { DataCategory.Vcard, new List<string>(){"zip"} },
            { DataCategory.Document, new List<string>(){ "doc" , "docx", "xls", "xlsx", "ppt", "pptx", "txt"} },
            { DataCategory.Audiobook, new List<string>(){ "pdf" , "pdfx", "epub", "epubx"} },
            { DataCategory.Music, new List<string>(){ "mp3" , "m4a","wma","wav","mdi", "flac","amr","ogg","ac3","ape","aac","mka" }},
            { DataCategory.MusicVoice, new List<string>(){ "mp3" , "m4a","wma","wav","mdi", "flac","amr","ogg","ac3","ape","aac","mka" }},
            { DataCategory.Photo, new List<string>(){ "png" , "jpg","jpeg","gif","bmp"}},
            { DataCategory.Video, new List<string>(){ "mp4" , "m4v","mov","wmv","rmvb","mkv","avi", "flv","3gp","mpg","webm"}}
        };
    }
}
