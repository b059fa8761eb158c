/*
 * Waits for an Android phone in the SIM flow with the SIM card illustration shown. When a phone
 * connects, its serial number is stored in the shared SIM parameters and the connected page opens.
 * Back returns to the device connection page.
 */
using Module.Base.ViewModel.CommonControl.Guide;
using Module.Extract.Model;
using Project.AndroidData.Connect;
using Project.Enums.Control;

namespace Module.Extract.ViewModel.SIMCard
{
    public class AndroidNotConnectViewModel :DeviceNotConnectedViewModel
    {
        public AndroidNotConnectViewModel()
        {
            ShowSIMCard = true;
        }

        public override void OnDeviceConnected(AdbDevice device)
        {
            (ModuleParameter as ExtractModuleParameter).sIMParameter.DeviceNumber = device.SerialNumber;
            //跳转页面
            RequestNavigate(Model.RegionNames.ExtractSwitchFunction, NavigationName.DS_Auto_Connect);
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            RequestNavigate(Extract.Model.RegionNames.ExtractSwitchFunction, Extract.Model.NavigationName.DisLaunchDevice_Connect_WithOutData);
        }
    }
}
