using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.Module;
using Prism.Regions;
using Project.Enums.Control;
using Resource.Utilities;
using System.Collections.Generic;

namespace Module.Base.ViewModel.CommonControl.Guide
{
    /// <summary>
    /// The steps of a guide (download mode, recovery, wipe) for the phone the guide page names: the
    /// texts under "StepGuide_{guide}_{brand or variant}_Step{n}" in the resources.
    /// </summary>
    public class StepGuideViewModel : ModuleBase
    {
        private List<string> _steps;
        public List<string> Steps
        {
            get { return _steps; }
            set { SetProperty(ref _steps, value); }
        }

        /// <summary>
        /// The step page is part of its guide page, which stays the module's page for going back, so
        /// the base is not called.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            StepGuideParameter parameter = GetNavigateParameterValue<StepGuideParameter>(NavigationParameter.CommonParam);
            if (parameter == null)
                return;
            // A phone of the Xiaomi family goes into sideload mode, from the download-mode guide too.
            GuideEnum guide = parameter.IsFixXiaomi ? GuideEnum.Recovery_Fix : parameter.GuideEnum;
            string variant = parameter.BrandEnum == BrandEnum.Samsung || guide == GuideEnum.Download ? parameter.OperateEnum.ToString() : parameter.BrandEnum.ToString();
            string prefix = "StepGuide_" + guide + "_" + variant + "_Step";
            List<string> steps = new List<string>();
            for (int i = 1; ResourceManager.GetResourceObject(prefix + i) is string text; i++)
                steps.Add(text);
            Steps = steps;
        }
    }
}
