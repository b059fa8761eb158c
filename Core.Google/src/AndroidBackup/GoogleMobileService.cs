namespace Core.Google.AndroidBackup
{
    /// <summary>
    /// The signed-in Google session of an Android backup, as the Google login result carries it.
    /// </summary>
    public class GoogleMobileService
    {
    }
}
