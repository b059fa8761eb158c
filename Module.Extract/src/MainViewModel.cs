using Core.Tracing.Enum;
using Module.Base.ViewModel.CommonControl;
using Module.Extract.Model;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Project.Events.FunctionButton;

namespace Module.Extract
{
    /// <summary>
    /// Navigation-bar host of the extract module: its function buttons switch the pages shown in
    /// the Extract_SwitchFunction region, and it owns the ExtractModuleParameter they share.
    /// </summary>
    public class MainViewModel : NavigationBarViewModel
    {
        private bool _isFunctionButtonEnabled = true;

        public MainViewModel()
        {
            CommandSwitchFunction = new DelegateCommand<object>(OnCommandSwitchFunction);
            // The pages turn the function buttons off while a step must not be left.
            GetEvent<FunctionButtonEnabledChanged<bool>>().Subscribe(enabled => IsFunctionButtonEnabled = enabled);
        }

        /// <summary>
        /// Takes the navigation name of the function's first page.
        /// </summary>
        public DelegateCommand<object> CommandSwitchFunction { get; }

        public bool IsFunctionButtonEnabled
        {
            get { return _isFunctionButtonEnabled; }
            set { SetProperty(ref _isFunctionButtonEnabled, value); }
        }

        protected override void OnCommandLoaded()
        {
            base.OnCommandLoaded();
            OnCommandSwitchFunction(NavigationName.Extract_FrontPage);
        }

        private void OnCommandSwitchFunction(object viewName)
        {
            AddNavigateParameter(NavigationParameter.RegionHost, ModuleParameter);
            RequestNavigate(RegionNames.ExtractSwitchFunction, (string)viewName);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // A new parameter on every entry, so nothing of an earlier run is kept.
            ModuleParameter = new ExtractModuleParameter()
            {
                NavigationBarVM = this,
                TrackingEventCategory = EventCategory.Extract_Device,
            };
            ModuleParameter.Feature = "35-005";
            IsShowHomeButton = true;
            IsHomeButtonEnabled = true;
            IsShowBackButton = false;
            TitleKey = "ModuleEntry_Extract_Title";
        }
    }
}
