namespace Core.Samsung.Model
{
    /// <summary>
    /// Device Info
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// device name
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Model
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Region
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// PDA version
        /// </summary>
        public string PDAVersion { get; set; }

        /// <summary>
        /// CSC version
        /// </summary>
        public string CSCVersion { get; set; }

        /// <summary>
        /// Modem version
        /// </summary>
        public string MODEMVersion { get; set; }

        /// <summary>
        /// UN
        /// </summary>
        public string UN { get; set; }

        /// <summary>
        /// IMEI
        /// </summary>
        public string IMEI { get; set; }

        /// <summary>
        /// SN
        /// </summary>
        public string SN { get; set; }
    }
}
