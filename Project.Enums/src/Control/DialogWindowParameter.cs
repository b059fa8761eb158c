namespace Project.Enums.Control
{
    /// <summary>
    /// The keys (by name) of the parameters passed to dialog windows.
    /// </summary>
    public enum DialogWindowParameter
    {
        text,
        AdbDevice,
        CurrentDevice,
        DeviceBrandModel,
        ExpiredProduct,
        FeedBackWindowType,
        FeedBackWindow = FeedBackWindowType,
        HideMessageBar,
        LimitPageMode,
        TransferData
    }
}
