namespace Core.Samsung.Enums
{
    /// <summary>
    /// Raised through ErrorEvent; matchError means no firmware was found for the requested version.
    /// </summary>
    public enum RomGetError
    {
        matchError,
        downloadError,
        /// <summary>
        /// the callers' names for matchError: both ask the user for the PDA again
        /// </summary>
        CheckCrcError = matchError,
        InternetAccessFailed = matchError
    }
}
