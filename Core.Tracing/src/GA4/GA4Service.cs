using System;
using System.Runtime.InteropServices;

namespace Core.Tracing.GA4
{
    /// <summary>
    /// The system the program runs on, as the analytics report it.
    /// </summary>
    public class GA4Service
    {
        private static readonly GA4Service _instance = new GA4Service();

        private GA4Service()
        {
            Version version = Environment.OSVersion.Version;
            if (!OperatingSystem.IsWindows())
                OSVersion = RuntimeInformation.OSDescription;
            else if (version.Major == 10 && version.Build >= 22000)
                OSVersion = "Windows11 " + version;
            else
                OSVersion = "Windows" + version.Major + " " + version;
        }

        public static GA4Service Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The system's name and version, e.g. "Windows11 10.0.22631.0".
        /// </summary>
        public string OSVersion { get; }
    }
}
