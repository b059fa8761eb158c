using Module.Base.ViewModel.Module;
using Prism.Commands;
using Project.Enums.Control;

namespace Module.Base.ViewModel.CommonControl
{
    /// <summary>
    /// The host view of a module: its title and its Back and Home buttons around the module's region.
    /// </summary>
    public class NavigationBarViewModel : ModuleBase
    {
        /// <summary>
        /// The main window's region the home page is shown in.
        /// </summary>
        private const string MainRegion = "MainRegion";

        public NavigationBarViewModel()
        {
            CommandLoaded = new DelegateCommand(OnCommandLoaded);
            CommandBack = new DelegateCommand(OnCommandBack);
            CommandHome = new DelegateCommand(OnCommandHome);
        }

        public DelegateCommand CommandLoaded { get; }

        public DelegateCommand CommandBack { get; }

        public DelegateCommand CommandHome { get; }

        private bool _isShowHomeButton;
        public bool IsShowHomeButton
        {
            get { return _isShowHomeButton; }
            set { SetProperty(ref _isShowHomeButton, value); }
        }

        private bool _isHomeButtonEnabled;
        public bool IsHomeButtonEnabled
        {
            get { return _isHomeButtonEnabled; }
            set { SetProperty(ref _isHomeButtonEnabled, value); }
        }

        private bool _isShowBackButton;
        public bool IsShowBackButton
        {
            get { return _isShowBackButton; }
            set { SetProperty(ref _isShowBackButton, value); }
        }

        private bool _isBackButtonEnabled;
        public bool IsBackButtonEnabled
        {
            get { return _isBackButtonEnabled; }
            set { SetProperty(ref _isBackButtonEnabled, value); }
        }

        private string _titleKey;
        /// <summary>
        /// The resource key of the title; Title is its text.
        /// </summary>
        public string TitleKey
        {
            get { return _titleKey; }
            set
            {
                SetProperty(ref _titleKey, value);
                RaisePropertyChanged(nameof(Title));
            }
        }

        public string Title
        {
            get { return string.IsNullOrEmpty(TitleKey) ? string.Empty : GetResourceValue(TitleKey); }
        }

        protected virtual void OnCommandLoaded()
        {
        }

        protected virtual void OnCommandBack()
        {
            ModuleParameter?.OnGoBackEvent();
        }

        /// <summary>
        /// Goes back to the home page, when the module parameter lets it (a running step may refuse).
        /// </summary>
        protected virtual void OnCommandHome()
        {
            if (ModuleParameter != null && !ModuleParameter.OnRequestCanGoHomeEvent())
                return;
            CurrentModuleName = NavigationName.ModuleEntry_HomePage;
            RequestNavigate(MainRegion, NavigationName.ModuleEntry_HomePage);
        }
    }
}
