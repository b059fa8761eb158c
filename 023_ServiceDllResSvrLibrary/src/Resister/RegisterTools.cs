using System;
using System.Net.Sockets;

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
        /// True when the licence server answers a connection within five seconds.
        /// </summary>
        public bool VerifyInternetConnected()
        {
            if (!Uri.TryCreate(RegisterService.ServerAddress, UriKind.Absolute, out Uri server))
            {
                return false;
            }
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    return client.ConnectAsync(server.Host, server.Port).Wait(5000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
