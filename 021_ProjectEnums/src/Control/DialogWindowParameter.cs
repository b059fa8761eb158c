namespace Project.Enums.Control
{
    /// <summary>
    /// The keys (by name) of the parameters passed to dialog windows.
    /// </summary>
    public enum DialogWindowParameter
    {
        text,
        DeviceBrandModel,
        FeedBackWindowType,
        FeedBackWindow = FeedBackWindowType
    }
}
