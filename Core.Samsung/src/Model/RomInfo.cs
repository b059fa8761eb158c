using System;

namespace Core.Samsung.Model
{
    /// <summary>
    /// Samsung Rom Info
    /// </summary>
    public class RomInfo
    {
        /// <summary>
        /// Marks the entry that DownloadRom and CheckVersionAvailable treat as the selected
        /// firmware.
        /// </summary>
        public bool CurrentRom { get; set; }

        /// <summary>
        /// Full Name
        /// </summary>
        public string PhoneName { get; set; }

        /// <summary>
        /// e.g. eur-zx2-zx3
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// XEF
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// e.g. ZCT3TGB
        /// </summary>
        public string PDA { get; set; }

        /// <summary>
        /// e.g. ZCT3OXE
        /// </summary>
        public string CSC { get; set; }

        /// <summary>
        /// ZCT3TGB
        /// </summary>
        public string ModemCP { get; set; }

        /// <summary>
        /// 9
        /// </summary>
        public Version OSVersion { get; set; }

        /// <summary>
        /// 16778575
        /// </summary>
        public string ChangeList { get; set; }

        /// <summary>
        ///  2016/7/15 15:23:01
        /// </summary>
        public DateTime BuildTime { get; set; }
    }
}
