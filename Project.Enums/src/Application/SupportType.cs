namespace Project.Enums.Application
{
    /// <summary>
    /// What the support window is opened for.
    /// </summary>
    public enum SupportType
    {
        None
    }
}
