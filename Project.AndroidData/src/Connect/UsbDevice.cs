namespace Project.AndroidData.Connect
{
    /// <summary>
    /// A phone seen on the USB bus, with or without adb.
    /// </summary>
    public class UsbDevice
    {
        /// <summary>
        /// Brand resolved from the vendor id, null when the vendor is not known
        /// </summary>
        public string Brand { get; set; }

        /// <summary>
        /// Name Windows shows for the device
        /// </summary>
        public string DescriptionName { get; set; }

        /// <summary>
        /// Vendor id, four hex digits
        /// </summary>
        public string VID { get; set; }

        /// <summary>
        /// Product id, four hex digits
        /// </summary>
        public string PID { get; set; }
    }
}
