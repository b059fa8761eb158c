namespace Project.AndroidData.Model
{
    /// <summary>
    /// The phone's information read over adb
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Name the user knows the phone by
        /// </summary>
        public string deviceName { get; set; }

        /// <summary>
        /// ro.product.model
        /// </summary>
        public string model { get; set; }
    }
}
