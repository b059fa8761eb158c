using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Project.Events.Language;
using Resource.Utilities;
using Utilities.Config;

namespace Project.Shell.ViewModel.Window
{
    public class SwitchLanguageViewModel : DialogWindowBase
    {
        private Language _selectLanguage;

        public ObservableCollection<Language> DataList { get; }

        public Language SelectLanguage
        {
            get { return _selectLanguage; }
            set
            {
                SetProperty(ref _selectLanguage, value);
                CommandSaveExcute();
            }
        }

        public DelegateCommand CommandSave { get; }

        public SwitchLanguageViewModel()
        {
            DataList = new ObservableCollection<Language>();
            CommandSave = new DelegateCommand(CommandSaveExcute);
            InitLanguageList();
        }

        private void InitLanguageList()
        {
            LanguageSwitchTool.Instance.languageList.OrderBy(p => p.LIndex).ToList().ForEach(p => DataList.Add(new Language(p)));
            var languageKey = ConfigTool.Instance.GetValueOfSecondNode<string>
                (CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.LanguageSetting_default);
            var savedLanguage = DataList.FirstOrDefault(p => p.languageModel.LKey == languageKey);
            SelectLanguage = savedLanguage;
            if (savedLanguage != null)
            {
                savedLanguage.IsSelected = true;
            }
        }

        private void CommandSaveExcute()
        {
            var choseItem = SelectLanguage;
            if (choseItem != null&&choseItem.languageModel.LKey!=LanguageSwitchTool.Instance.Culture)
            {
                LanguageSwitchTool.Instance.SetLanguage(choseItem.languageModel.LKey);
                GetInstance<Prism.Events.IEventAggregator>().GetEvent<LanguageChanged>().Publish();
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.LanguageSetting_default, choseItem.languageModel.LKey, true);
            }
            CloseDialog(false);
        }
    }

    public class Language : Module.Base.Model.ModelBase
    {
        public LanguageModel languageModel;
        public Language(LanguageModel language)
        {
            this.languageModel = language;
        }
        public ImageSource LanguageImage => languageModel.LImageSource;
        public string LanguageName => languageModel.LName;

    }
}
