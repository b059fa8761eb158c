namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// The device information committed to the licence server, as the licence events carry it.
    /// </summary>
    public class CommitInfo
    {
    }
}
