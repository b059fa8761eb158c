using Project.AndroidData.Model;

namespace Project.AndroidData.Connect
{
    /// <summary>
    /// A phone seen by adb. DeviceInfo stays null until the phone's information has been read.
    /// </summary>
    public class AdbDevice
    {
        /// <summary>
        /// adb serial number
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// ro.product.brand
        /// </summary>
        public string Brand { get; set; }

        /// <summary>
        /// IP:port of a phone connected over Wi-Fi adb, null over USB
        /// </summary>
        public string IP { get; set; }

        public DeviceStatus Status { get; set; }

        public DeviceInfo DeviceInfo { get; set; }
    }
}
