namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// The data-manager items counted against the free allowance.
    /// </summary>
    public enum LimitType
    {
        Backup,
        Transfer,
        ContactNum,
        CallLog
    }
}
