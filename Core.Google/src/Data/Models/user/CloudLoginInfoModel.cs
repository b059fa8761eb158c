namespace Core.Google.Data.Models.user
{
    /// <summary>
    /// The Google cloud login of a user, as the Google login result carries it.
    /// </summary>
    public class CloudLoginInfoModel
    {
    }
}
