using System;
using System.Collections.Generic;

namespace Project.Shell.Utilities.UpdateConfig
{
    /// <summary>
    /// What the update server tells the program; ConfigManager.LoadConfig fills it.
    /// </summary>
    public class AutoUpdate
    {
        private static readonly AutoUpdate _instance = new AutoUpdate();

        private AutoUpdate()
        {
        }

        public static AutoUpdate Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The latest version the update server offers; null until an update check has read it.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// The address of the latest version's package.
        /// </summary>
        public string DownloadUrl { get; set; }

        /// <summary>
        /// The exit coupon offered in each language, by two-letter culture name ("jp" for
        /// Japanese); null until an update check has filled it.
        /// </summary>
        public Dictionary<string, string> CouponDict { get; set; }

        /// <summary>
        /// Whether the server offers a version newer than current that the user has not skipped.
        /// </summary>
        public bool HasNewVersion(Version current, string skippedVersion)
        {
            return Version != null && Version > current && Version.ToString() != skippedVersion;
        }
    }
}
