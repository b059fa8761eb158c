using System.Collections.Generic;
using System.IO;
using System.Linq;
using calriVio.HttpLib;
using DB.AndroidDataBase.Model.InfomationModel;
using Module.Base.ViewModel.Transmisstion;
using Module.Recover.Model;
using Prism.Regions;
using Project.DB.WhatsApp.Model;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Project.Enums.Data;
using Service.Export.ExportService;
using Service.Export.ExportService.Android;
using Service.Export.Model.SocailModel;
using Service.Export.Tool;
using Service.Export.Tool.ChatHistoryExport;
using Service.Google.Model;
using Utilities.AppTool;
using Utilities.FileOperation;
using Utilities.ThreadInvoke;

namespace Module.Recover.ViewModel
{
    /// <summary>
    /// Exports what the WhatsApp data page handed on to the computer: the chats to HTML, the calls
    /// to the call-log file and the media files into the export folder; then the result page.
    /// </summary>
    public class RecoverTransmissionViewModel : TransmissionBaseViewModel
    {
        private ChatHistoryToHtml _chatExport;
        private ExportToPCService _callExport;
        private bool _isStopped;

        public RecoverTransmissionViewModel()
        {
            IsShowStopButton = true;
            TransmissionTitle = GetResourceValue("Extract_Transfer_Title");
            TransmissionTip = GetResourceValue("Extract_Transfer_Tip");
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ResultDataManager.ClearRecord();
            FunctionInvoke.InvokeByThread(StartTransfer, "Recover_WhatsApp_Export", null, result =>
            {
                ModuleParameter.IsTransferSuccess = result && !_isStopped;
                ModuleParameter.IsTransferSkiped = _isStopped;
                RequestNavigate(RegionNames.Recover_SwitchFunction, NavigationName.Recover_Complete);
            });
        }

        public override void StartTransfer()
        {
            WhatsAppRecoveryParameter parameter = ((RecoverModuleParameter)ModuleParameter).whatsAppRecoveryParameter;
            HashSet<object> selected = new HashSet<object>(parameter.TransferData.SelectMany(p => p.Value));

            // A chat goes out with its chosen messages, or whole when the chat itself was chosen.
            SocialDetailModel chats = new SocialDetailModel();
            foreach (SocialChatModel chat in parameter.socialDetailModel.ChatCollection)
            {
                bool whole = selected.Contains(chat.OriginalData);
                chat.MsgList.ForEach(m => m.IsChecked = whole || selected.Contains(m.OriginalData));
                if (chat.MsgList.Any(m => m.IsChecked == true))
                {
                    chats.ChatCollection.Add(chat);
                }
            }
            _chatExport = new ChatHistoryToHtml(DataCategory.WhatsApp) { socialDetailModel = chats };
            _chatExport.ProgressValueChangedEvent += p => TransmissionProgress = p / 3;
            _chatExport.HistoryToExport();

            List<object> calls = parameter.socialDetailModel.CallCollection
                .SelectMany(g => g.CallList.Where(selected.Contains).Select(c => (object)ToCallHistory(g.CallTitle, (WACall)c.OriginalData)))
                .ToList();
            if (!_isStopped && calls.Count > 0)
            {
                _callExport = new ExportToPCService("", new Dictionary<DataCategory, List<object>>() { { DataCategory.Call, calls } });
                _callExport.StartExport();
            }
            TransmissionProgress = 67;

            List<MediaModel> media = parameter.TransferData[DataCategory.Photo].OfType<MediaModel>().ToList();
            string folder = ExportBase.GetExportPath(DataCategory.WhatsAppAttachment);
            for (int i = 0; i < media.Count && !_isStopped; i++)
            {
                TransmissionTip = media[i].FileName;
                if (ExportMedia(media[i], folder))
                {
                    ResultDataManager.Instance.AddSuccessCount(1);
                }
                else
                {
                    ResultDataManager.Instance.Record(TransmissionType.CopyFile, EnumTransferResult.Failed, media[i]);
                }
                TransmissionProgress = 67 + 33.0 * (i + 1) / media.Count;
            }
        }

        private static CallHistoryDALModel ToCallHistory(string name, WACall call)
        {
            return new CallHistoryDALModel()
            {
                Address = call.PhoneNumber,
                Name = name,
                Duration = (long)call.Duration,
                Date = (long)call.CallDate,
                CallingType = call.IsIncoming ? CallingFlags.Incoming : CallingFlags.Outgoing
            };
        }

        /// <summary>
        /// Copies the file the backup holds; a deleted one is fetched from its address and
        /// decrypted with its key.
        /// </summary>
        private static bool ExportMedia(MediaModel media, string folder)
        {
            string path = FileTool.GetAvailableFilePath(folder, media.FileName ?? Path.GetFileName(media.Localpath));
            if (!string.IsNullOrEmpty(media.Localpath) && File.Exists(media.Localpath))
            {
                return FileTool.CopyFile(media.Localpath, path);
            }
            if (string.IsNullOrEmpty(media.DownloadUrl) || !new Downloader().Download(media.DownloadUrl, path))
            {
                return false;
            }
            return File.Exists(Attachment.Decrypt(media.DecryptKeyType, media.DecryptKey, path));
        }

        public override void OnCommandStop()
        {
            if (OpenConfirmationWindow(GetResourceValue("PromptWindow_Tranfering_Stop"), ConfirmWindowButtonType.YesNo))
            {
                _isStopped = true;
                _chatExport?.SkipThread(() => true);
                _callExport?.SkipThread(() => true);
            }
        }
    }
}
