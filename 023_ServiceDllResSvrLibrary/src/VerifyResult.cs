namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// The answer of a licence verification, as the licence events carry it.
    /// </summary>
    public class VerifyResult
    {
    }
}
