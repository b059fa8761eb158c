namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// The answer of a licence verification, as the licence events carry it.
    /// </summary>
    public class VerifyResult
    {
        /// <summary>
        /// The reason the licence server or the client refused; empty when the server could not be
        /// reached.
        /// </summary>
        public string Result { get; set; }
    }
}
