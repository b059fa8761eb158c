/*
 * Drives the recovery-mode guide page on top of EnterRecoveryViewModel, recording a tracking event
 * with the guide's brand on arrival and on each next step. For BrandEnum.Xiaomi, OnePlus and
 * Redmi, the next step checks on a worker thread that the device is in flash mode and moves on to
 * the connect page only if it is. Every other brand is recorded as BrandEnum.Samsung and goes to
 * the ROM guide.
 */
using Module.Base.Enums;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.CommonControl.Guide;
using Prism.Commands;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Utilities.ThreadInvoke;

namespace Module.Repair.ViewModel.Guide
{
    public class RecoveryGuideViewModel : EnterRecoveryViewModel
    {

        public override void NextPage(OperateEnum operateEnum)
        {
            Model.RepairModuleParameter repairModuleParameter = ModuleParameter as Model.RepairModuleParameter;
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.F26, Module.Base.Model.Parameter.TrackingLableType.Brand,
                $"{GuideParameter.BrandEnum}");
            switch (GuideParameter.BrandEnum)
            {
                case BrandEnum.Xiaomi:
                case BrandEnum.OnePlus:
                case BrandEnum.Redmi:
                    // IsLoading doubles as a re-entry guard, so a second click while a check runs
                    // does nothing.
                    if (IsLoading)
                    {
                        return;
                    }
                    bool inFlashMode = false;
                    IsLoading = true;
                    // Home and back stay disabled while the check runs and are switched back on in
                    // the final callback whatever the result.
                    ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = false;
                    ModuleParameter.NavigationBarVM.IsBackButtonEnabled = false;
                    bool onlyOneDevice = false;
                    FunctionInvoke.InvokeByThread(() =>
                    {
                        var fix = Service.Android.Fix.FixM.NewInstance;
                        // onlyOneDevice is filled alongside the result and only matters when no
                        // flash-mode device was found.
                        inFlashMode = fix.CheckFlashModeDevice(out onlyOneDevice); 
                    },
                    errorCallback: (string error) =>
                    {
                        // A failed check is only logged here.
                        WriteWarning($"check device mode ex: {error}");
                    },
                    callback: (bool final) =>
                    {
                        ModuleParameter.NavigationBarVM.IsHomeButtonEnabled = true;
                        ModuleParameter.NavigationBarVM.IsBackButtonEnabled = true;
                        if (!inFlashMode)
                        {
                            IsLoading = false;
                            // Without a flash-mode device, onlyOneDevice true picks the NotDevice
                            // tip and false the MoreDevice tip, and the user stays on this page.
                            OpenConfirmationWindow(GetResourceValue(onlyOneDevice? "Fix_System_Xiaomi_NotDevice_Tip": "Fix_System_Xiaomi_MoreDevice_Tip") , ConfirmWindowButtonType.Ok);
                            return;
                        }
                        // DeviceBrand is stored before navigating because later pages, such as the
                        // firmware download page, branch on it.
                        repairModuleParameter.DeviceBrand = GuideParameter.BrandEnum;
                        RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Android_Connect);
                        IsLoading = false;
                    });
                    break;
                default:
                    // Any brand outside the three flash-mode cases is stored as BrandEnum.Samsung,
                    // so later pages take their Samsung branch.
                    repairModuleParameter.DeviceBrand = BrandEnum.Samsung;
                    RequestNavigate(RegionNames.Repair_MainView, NavigationName.Repair_Guide_Rom);
                    break;
            }
        }

        public override string SetRecoveryGuideStep()
        {
            // Supplies the guide step text that the base class shows for this page.
            return StringResources.Repair_Recovery_Content;
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.F25, Module.Base.Model.Parameter.TrackingLableType.Brand, 
                $"{GuideParameter.BrandEnum}");
        }
    }
}
