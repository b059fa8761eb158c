using Module.Base.ViewModel.Module;
using Module.Extract.Model;
using Prism.Commands;
using Prism.Regions;
using Project.Enums.Control;
using Service.Android.Rom.Model;

namespace Module.Extract.ViewModel.SystemBrokenPhone
{
    /// <summary>
    /// Shown once the firmware for the phone is found: names it, and Next downloads it.
    /// </summary>
    public class ModeSelectViewModel : ModuleBase
    {
        private string _firmware;

        public ModeSelectViewModel()
        {
            CommandNext = new DelegateCommand(OnCommandNext);
        }

        public DelegateCommand CommandNext { get; }

        /// <summary>
        /// The model and firmware code the download will fetch.
        /// </summary>
        public string Firmware
        {
            get { return _firmware; }
            set { SetProperty(ref _firmware, value); }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.NavigationBarVM.IsShowBackButton = true;
            ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
            // The download takes the firmware found for the code, else the one the web offers.
            var phoneParameter = (ModuleParameter as ExtractModuleParameter).phoneParameter;
            SamRomModel rom = phoneParameter.SamRomModel ?? phoneParameter.WebSamRomModel;
            Firmware = rom.Model + " " + rom.PDAVersion;
        }

        private void OnCommandNext()
        {
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.DownloadAndroidRom);
        }

        public override void OnGoBackEvent()
        {
            RequestNavigate(RegionNames.ExtractSwitchFunction, NavigationName.Extract_BrokenContent);
        }
    }
}
