namespace Project.Enums.SocialApp
{
    /// <summary>
    /// What a chat line of an export carries; its name is written as the line's "mimetype".
    /// </summary>
    public enum AttachmentType
    {
        Text,
        Gif,
        Video,
        Audio,
        Location,
        VCard,
        Attachment
    }
}
