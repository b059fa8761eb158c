using Module.Base.Model.Parameter;
using Module.Base.Utilities;
using Module.Base.ViewModel.Module;
using Module.Extract.Model;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    /// <summary>
    /// Shown with the firmware package to flash, after its download or a flash cut short; Next
    /// leads through the download-mode guide to the flash, as a package added by hand does.
    /// </summary>
    public class ReinstallRomPathConfirmViewModel : ModuleBase
    {
        private string _romPath;

        public ReinstallRomPathConfirmViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);
        }

        public DelegateCommand CommandNext { get; }

        public string RomPath
        {
            get { return _romPath; }
            set { SetProperty(ref _romPath, value); }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
            RomPath = (ModuleParameter as ExtractModuleParameter).phoneParameter.romPath;
        }

        private void OnCommandNext()
        {
            // The same gate as for a package added by hand.
            if (!CheckIsRegisted(PageType.Extracted))
            {
                return;
            }
            AddNavigateParameter(NavigationParameter.GuideParameterKey, new GuideParameter()
            {
                PreRegionName = RegionNames.ExtractSwitchFunction,
                PreViewName = NavigationName.ReinstallRomPathConfirm,
                NextRegionName = RegionNames.ExtractSwitchFunction,
                NextViewName = NavigationName.Extract_IntoDownloadMode_tips,
                SelectedCategoryString = (ModuleParameter as ExtractModuleParameter).SelectedTypeString
            });
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_GuidePage);
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_FrontPage);
        }
    }
}
