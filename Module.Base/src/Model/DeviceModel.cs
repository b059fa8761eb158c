using Core.AndroidSupport.AdbTool;
using Project.AndroidData.Connect;
using Service.Apple;
using System.Linq;

namespace Module.Base.Model
{
    /// <summary>
    /// A phone chosen as the source or target of a transfer.
    /// </summary>
    public class DeviceModel
    {
        public DeviceModel()
        {
        }

        public DeviceModel(AdbDevice device)
        {
            SerialNumber = device.SerialNumber;
            Model = device.DeviceInfo?.model;
            DeviceName = device.DeviceInfo?.deviceName;
        }

        public DeviceModel(AppleDevice device)
        {
            SerialNumber = device.SerialNumber;
            Model = "iPhone";
            DeviceName = device.DeviceName;
            IsiPhone = true;
        }

        public string SerialNumber { get; set; }

        public string Model { get; set; }

        public string DeviceName { get; set; }

        public bool IsiPhone { get; set; }

        /// <summary>
        /// True when WhatsApp is installed on the phone.
        /// </summary>
        public virtual bool CheckHasInstallWhatsApp()
        {
            if (IsiPhone)
            {
                return AppleDeviceManager.Instance.GetAppleDevice(SerialNumber)?.IsAppInstalled("net.whatsapp.WhatsApp") == true;
            }
            string packages = AdbHelper.Execute("-s \"" + SerialNumber + "\" shell pm list packages com.whatsapp");
            return packages.Split('\n').Any(line => line.Trim() == "package:com.whatsapp");
        }
    }
}
