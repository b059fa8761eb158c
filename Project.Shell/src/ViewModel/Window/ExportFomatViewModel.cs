using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Microsoft.Win32;

using Utilities.FileFolderDialog;

using Prism.Commands;
using Prism.Services.Dialogs;

using Resource.Utilities;

using Utilities.Config;

using Module.Base.Model;
using Module.Base.ViewModel.DialogWindow;

using Project.Enums.Control;
using Project.Enums.Data;

namespace Project.Shell.ViewModel.Window
{
    public class ExportFomatViewModel : DialogWindowBase
    {
        #region Field

        private bool _IsMenuConfig;
        private string _ButtonContent;
        private bool _IsDisClaimer;
        private string _exportPath;
        private Dictionary<DataCategory, List<object>> dataTypes;
        private Dictionary<CSecondNodeKey, List<ExportFormatType>> _supportFormat;
        #endregion

        #region Property

        public bool IsMenuConfig {
            get { return _IsMenuConfig; }
            set { SetProperty(ref _IsMenuConfig, value); }
        }

        public string ButtonContent {
            get { return _ButtonContent; }
            set { SetProperty(ref _ButtonContent, value); }
        }
        
        public bool IsDisClaimer {
            get { return _IsDisClaimer; }
            set { 
                SetProperty(ref _IsDisClaimer, value); 
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.CommonSetting_Disclaimer, _IsDisClaimer, true);
            }

        }


        public string ExportPath
        {
            get { return _exportPath; }
            set { SetProperty(ref _exportPath, value); }
        }

        public ObservableCollection<FormatData> formatDatas { get; } = new ObservableCollection<FormatData>();
        
        public DelegateCommand OKCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand PathChangeCommand { get; set; }
        #endregion

        public override void DialogOpened(IDialogParameters parameters)
        {
            if (parameters?.GetValue<string>("IsMenuConfig") == "true")
            {
                IsMenuConfig = true;
            }
            else
            {
                IsMenuConfig = false;
            }
            ButtonContent = base.GetResourceValue("Setting_saveButton");
            base.DialogOpened(parameters);
            dataTypes = parameters.GetValue<Dictionary<Project.Enums.Data.DataCategory, List<object>>>(DialogWindowParameter.text.ToString());
            if (dataTypes == null)
            {
                ButtonContent = base.GetResourceValue("Setting_saveButton");
            }
            else
            {
                ButtonContent = base.GetResourceValue("Setting_OKButton");
            }
            InitDefaultConfig();
            InitionPanel();
        }

        #region Init

        private void InitDefaultConfig()
        {
            _supportFormat = new Dictionary<CSecondNodeKey, List<ExportFormatType>>();
            _supportFormat.Add(CSecondNodeKey.FileSaveFormat_Message, new List<ExportFormatType>() { ExportFormatType.html, ExportFormatType.xls, ExportFormatType.csv });
            _supportFormat.Add(CSecondNodeKey.FileSaveFormat_Calendar, new List<ExportFormatType>() { ExportFormatType.ics, ExportFormatType.csv });
            _supportFormat.Add(CSecondNodeKey.FileSaveFormat_Contact, new List<ExportFormatType>() { ExportFormatType.vCard, ExportFormatType.ics });
            _supportFormat.Add(CSecondNodeKey.FileSaveFormat_Calllog, new List<ExportFormatType>() { ExportFormatType.html, ExportFormatType.csv });
            _supportFormat.Add(CSecondNodeKey.FileSaveFormat_Whatsapp, new List<ExportFormatType>() { ExportFormatType.html, ExportFormatType.xls, ExportFormatType.csv });
            _supportFormat.Add(CSecondNodeKey.FileSaveFormat_Line, new List<ExportFormatType>() { ExportFormatType.html, ExportFormatType.xls, ExportFormatType.csv });
            _supportFormat.Add(CSecondNodeKey.FileSaveFormat_Wifi, new List<ExportFormatType>() { ExportFormatType.ics, ExportFormatType.csv });
        }

        private void InitionPanel()
        {
            IsDisClaimer = ConfigTool.Instance.GetValueOfSecondNode<bool>(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.CommonSetting_Disclaimer);
            ExportPath = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.CommonSetting_ExportLocationFolder);
            formatDatas.Clear();
            List<DataCategory> categories = new List<DataCategory>();
            categories.Add(DataCategory.Messaging_Calllog);
            categories.Add(DataCategory.ContactData);
            categories.Add(DataCategory.MessageData);
            categories.Add(DataCategory.CalendarData);
            categories.Add(DataCategory.Messaging_Whatsapp);
            categories.Add(DataCategory.Messaging_Line);
            categories.Add(DataCategory.Wifi_Data);
            CSecondNodeKey key = CSecondNodeKey.FileSaveFormat_Message;
            foreach (var item in categories)
            {
                FormatData data = new FormatData(item);
                switch (item)
                {
                    case DataCategory.MessageData:
                        data.TypeName = base.GetResourceValue("Setting_message");
                        key = CSecondNodeKey.FileSaveFormat_Message;
                        break;
                    case DataCategory.CalendarData:
                        data.TypeName = base.GetResourceValue("Setting_calendar");
                        key = CSecondNodeKey.FileSaveFormat_Calendar;
                        break;
                    case DataCategory.ContactData:
                        data.TypeName = base.GetResourceValue("Setting_contact"); key = CSecondNodeKey.FileSaveFormat_Contact;
                        break;
                    case DataCategory.Messaging_Calllog:
                        data.TypeName = base.GetResourceValue("Setting_calllog");
                        key = CSecondNodeKey.FileSaveFormat_Calllog;
                        break;
                    case DataCategory.Messaging_Whatsapp:
                        data.TypeName = base.GetResourceValue("Setting_whatsapp"); key = CSecondNodeKey.FileSaveFormat_Whatsapp;
                        break;
                    case DataCategory.Messaging_Line:
                        data.TypeName = base.GetResourceValue("Setting_line");
                        key = CSecondNodeKey.FileSaveFormat_Line;
                        break;
                    case DataCategory.Wifi_Data:
                        data.TypeName = base.GetResourceValue("Setting_Wifi");
                        key = CSecondNodeKey.FileSaveFormat_Wifi;
                        break;
                    case DataCategory.GoogleSearch_Data:
                        break;
                    case DataCategory.BlackList_Data:
                        break;
                }
                data.SettingKey = key;
                _supportFormat[key].ForEach(p => data.FormatType.Add(new FormatModel(p)));
                data.SetDefault(ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.SystemConfig_CommonSetting, key));
                formatDatas.Add(data);
            }
        }

        #endregion

        #region Constructor
        public ExportFomatViewModel()
        {
            OKCommand = new DelegateCommand(OnOk);
            CancelCommand = new DelegateCommand(OnCancel);
            PathChangeCommand = new DelegateCommand(OnPathChange);
        }


        private void OnPathChange()
        {
            string newConfigPath = ChooseDialogTool.OpenSelectFolderDialog("");
            if (!string.IsNullOrWhiteSpace(newConfigPath))
            {
                ExportPath = newConfigPath;
            }
        }

        private void OnCancel()
        {
            CloseDialog(false);
        }

        private void OnOk()
        {
            foreach (var item in formatDatas)
            {
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.SystemConfig_CommonSetting,
                    item.SettingKey, item.FormatType.First(p => p.IsSelected).FormatString, true);
            }
            if (!string.IsNullOrWhiteSpace(ExportPath))
            {

                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.SystemConfig_CommonSetting,
                    CSecondNodeKey.CommonSetting_ExportLocationFolder, ExportPath, true);
            }
            CloseDialog(true);
        }
        #endregion
    }
}
