namespace Core.PartitionScan.Enum
{
    /// <summary>
    /// The kind of a found file, by its extension.
    /// </summary>
    public enum FileType
    {
        Other,
        Photo,
        Video,
        Audio,
        Document
    }
}
