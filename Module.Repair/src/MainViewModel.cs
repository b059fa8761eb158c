/*
 * Hosts the repair module's navigation bar and its main region. OnNavigatedTo builds the
 * RepairModuleParameter that the repair pages share, and OnCommandLoaded passes that parameter on
 * and opens the repair home view. Back and Home are routed through events on that parameter.
 */
using Module.Base.Utilities;
using Module.Base;
using Module.Base.ViewModel.CommonControl;
using Module.Repair.Model;
using Prism.Regions;
using Project.Enums.Control;
using System.Windows.Threading;
using Core.Tracing.Enum;
using Project.Enums.Data;
using Utilities;

namespace Module.Repair
{
    public class MainViewModel : NavigationBarViewModel
    {
        #region LifeCycle
        protected override void OnCommandLoaded()
        {
            base.OnCommandLoaded();
            // The region-host parameter carries the object OnNavigatedTo stored, so the home view
            // receives that same parameter.
            AddNavigateParameter(NavigationParameter.RegionHost, ModuleParameter);
            base.RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_HomeView);
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Each navigation here replaces the module parameter with a new one, dropping any
            // device, ROM or retry state from an earlier visit.
            RepairModuleParameter moduleParameter = new RepairModuleParameter()
            {
                NavigationBarVM = this,
                TrackingEventCategory = EventCategory.FixOS,
            };
            this.ModuleParameter = moduleParameter;
            this.ModuleParameter.Feature = "35-002";
            IsShowHomeButton = true;
            IsHomeButtonEnabled = true;
            IsShowBackButton = false;
            TitleKey = "ModuleEntry_Repair_Title";
        }

        protected override void OnCommandBack()
        {
            // Back is forwarded to the module parameter's go-back event rather than handled here.
            ModuleParameter.OnGoBackEvent();
        }

        protected override void OnCommandHome()
        {
            // Home goes ahead only when the go-home request event returns true, so the parameter
            // can keep the user in the module.
            if (ModuleParameter.OnRequestCanGoHomeEvent())
            {
                base.OnCommandHome();
            }
        }
        #endregion
    }
}
