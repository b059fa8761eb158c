using Utilities.Win32;

namespace Service.DllResSvrLibrary.Resister
{
    /// <summary>
    /// Network checks of the licence client.
    /// </summary>
    public class RegisterTools
    {
        private static readonly RegisterTools instence = new RegisterTools();

        public static RegisterTools GetInstence()
        {
            return instence;
        }

        /// <summary>
        /// Win32API.VerifyInternetConnected; a licence server that does not answer is told by
        /// RegisterService's ErrorEvent with an empty Result.
        /// </summary>
        public bool VerifyInternetConnected()
        {
            return Win32API.VerifyInternetConnected();
        }
    }
}
