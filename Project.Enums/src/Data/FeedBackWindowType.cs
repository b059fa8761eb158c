namespace Project.Enums.Data
{
    /// <summary>
    /// What failed, for the feedback window a failed step offers.
    /// </summary>
    public enum FeedBackWindowType
    {
        FailDownloadRom,
        RepairFailed
    }
}
