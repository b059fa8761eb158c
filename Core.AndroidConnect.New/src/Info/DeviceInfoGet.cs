using System.Collections.Generic;
using System.Linq;

using Core.AndroidSupport.AdbTool;

using Project.AndroidData.Connect;
using Project.AndroidData.Model;

namespace Core.AndroidConnect.New.Info
{
    /// <summary>
    /// Reads a phone's information over adb.
    /// </summary>
    public class DeviceInfoGet
    {
        /// <summary>
        /// Brand read by the last GetDeviceInfo (ro.product.brand)
        /// </summary>
        public string Brand { get; private set; }

        /// <summary>
        /// The phone's information, null when the phone does not answer.
        /// </summary>
        public DeviceInfo GetDeviceInfo(string serialNumber)
        {
            Dictionary<string, string> properties = AdbHelper.GetProperties(serialNumber);
            if (properties.Count == 0)
            {
                return null;
            }
            string value;
            properties.TryGetValue("ro.product.brand", out value);
            Brand = value;
            properties.TryGetValue("ro.product.model", out value);
            DeviceInfo info = new DeviceInfo { model = value };
            // The name the user gave the phone, else its market name, else its model.
            info.deviceName = new[] { "persist.sys.device_name", "ro.product.marketname", "ro.product.model" }
                .Select(p => properties.TryGetValue(p, out value) ? value : null)
                .FirstOrDefault(v => !string.IsNullOrEmpty(v));
            // A phone already connected shows the information read now.
            lock (DeviceConnection._adbDevices)
            {
                AdbDevice device;
                if (DeviceConnection._adbDevices.TryGetValue(serialNumber, out device) && device.DeviceInfo != null)
                {
                    device.DeviceInfo = info;
                }
            }
            return info;
        }
    }
}
