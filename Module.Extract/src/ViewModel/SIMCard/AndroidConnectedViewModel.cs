/*
 * Drives the page shown once an Android phone is connected for SIM reading. On arrival it stores
 * the phone's serial number in the shared SIM parameters. It then checks for a SIM card on a
 * worker task and swaps the picture and text on the UI thread. Next clears the back flag and opens
 * the automatic start page. A disconnect of that same recorded phone, or a back action, opens
 * other pages in the same region.
 */
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Extract.Model;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Service.Android.Connection;
using Utilities.ThreadInvoke;

namespace Module.Extract.ViewModel.SIMCard
{
    public class AndroidConnectedViewModel : DeviceConnectedViewModel
    {
        /// <summary>
        /// IsBack is read by the data display step, where false makes it reset and reload its
        /// categories instead of keeping earlier ones.
        /// </summary>
        public override void OnCommandNext()
        {
            (ModuleParameter as ExtractModuleParameter).sIMParameter.IsBack = false;
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.DS_Auto, TrackingLableType.DS_Auto_Start, new object[] { "Click" });

            RequestNavigate(Extract.Model.RegionNames.ExtractSwitchFunction, Extract.Model.NavigationName.DS_Auto_Start);
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitUI();
            ModuleParameter.SubmitAction(Core.Tracing.Enum.EventAction.DS_Connect);
        }

        private void InitUI()
        {
            FunctionInvoke.InvokeByTaskFactory(() =>
            {
                // The SIM check calls out to the device, so it runs off the UI thread. The serial
                // number stored next is the one OnDeviceDisconnect later compares against.
                var serialNumber = _currentDevice.SerialNumber;
                (ModuleParameter as ExtractModuleParameter).sIMParameter.DeviceNumber = serialNumber;
                var findSimcard = Core.AndroidSupport.AdbTool.AdbHelper.IsHasSimcard(serialNumber);
                // DeviceImg and DeviceInfo are bound properties, so they are set back on the main
                // thread once the check returns.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    if (findSimcard)
                    {
                        DeviceImg = GetImageSourceValue("IMG_AndroidConnect_Connected_SIMCard");
                    }
                    else
                    {
                        // Without a SIM only the no-SIM picture and message change; Next is not
                        // blocked here.
                        DeviceImg = GetImageSourceValue("IMG_AndroidConnect_Connected_NoSIM");
                        DeviceInfo = GetResourceValue("Extract_Sim_NoSim");
                    }
                });
            });
        }

        public override void OnDeviceDisconnect(AdbDevice device)
        {
            var serialNumber = (ModuleParameter as ExtractModuleParameter).sIMParameter.DeviceNumber;
            // Only a disconnect of the phone this flow recorded, compared without regard to case,
            // leaves the page; other devices are ignored.
            if (device.SerialNumber.Equals(serialNumber,System.StringComparison.OrdinalIgnoreCase))
            {
                //跳转页面
                RequestNavigate(Model.RegionNames.ExtractSwitchFunction, NavigationName.DataTransfer_IntoRescue_NotConnected);
            }
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            RequestNavigate(Extract.Model.RegionNames.ExtractSwitchFunction, Extract.Model.NavigationName.DisLaunchDevice_Connect_WithOutData);
        }
    }
}
