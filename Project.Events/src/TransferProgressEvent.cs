/*
 * Static holder of delegate types for transfer and Google sign-in callbacks, which declares no
 * events itself and only fixes the signatures handlers must match.
 */
using Core.Google.AndroidBackup;
using Core.Google.Data.Models.user;

namespace Project.Events
{
    public static class TransferProgressEvent
    {
        /// <summary>
        /// Returns a bool to the caller and takes a page index, a last-page flag and a file path.
        /// </summary>
        public delegate bool TransferSignleFile(int pageIndex, bool lastPage, string filePath);

        public delegate void TransferProgressValueHandle(string msg, double progress);

        public delegate void TransferCompleteHandle(bool isSuccess);

        public delegate void LoginGoogleAndroidResultHandle(bool isSuccess, GoogleMobileService googleMobileService);

        public delegate void LoginGoogleResultHandle(bool isSuccess, CloudLoginInfoModel cloudLoginInfoModel);

        public delegate void LoginGoogleAndroidTwoAuthHandle(string url);

        public delegate void TransferErrorHandle(string fileName, string msg);
    }
}
