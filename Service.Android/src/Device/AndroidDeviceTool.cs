using System.Text.RegularExpressions;
using Core.AndroidSupport.AdbTool;
using Project.AndroidData.Connect;
using Service.Android.Connection;

namespace Service.Android.Device
{
    public class AndroidDeviceTool
    {
        /// <summary>
        /// The port the helper app listens on, on the phone.
        /// </summary>
        public const int HelperAppPort = 9036;

        private static readonly AndroidDeviceTool _instance = new AndroidDeviceTool();

        public static AndroidDeviceTool Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The address ("127.0.0.1:port") at which the computer reaches the phone's helper app,
        /// through an adb port forward; null when there is none.
        /// </summary>
        public string GetDeviceIpAddressBySerialNumber(string serialNumber)
        {
            string output = AdbHelper.Execute($"-s \"{serialNumber}\" forward tcp:0 tcp:{HelperAppPort}").Trim();
            return Regex.IsMatch(output, @"^\d+$") ? "127.0.0.1:" + output : null;
        }

        /// <summary>
        /// The connected phone of that serial, or null (AndroidConnect.GetDeviceBySerialNumber).
        /// </summary>
        public AdbDevice GetDeviceFromSerialNumber(string serialNumber)
        {
            return AndroidConnect.Instance.GetDeviceBySerialNumber(serialNumber);
        }
    }
}
