namespace Core.Samsung.Enums
{
    /// <summary>
    /// Raised through ErrorEvent; matchError means no firmware was found for the requested version.
    /// </summary>
    public enum RomGetError
    {
        matchError,
        downloadError
    }
}
