using System.Net.NetworkInformation;

namespace Utilities.Win32
{
    public static class Win32API
    {
        /// <summary>
        /// Whether the machine has a working network connection to reach the internet through.
        /// </summary>
        public static bool VerifyInternetConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
