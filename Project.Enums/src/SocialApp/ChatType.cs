namespace Project.Enums.SocialApp
{
    /// <summary>
    /// Side of a chat line in an export: received, sent, or a notice in the middle.
    /// </summary>
    public enum ChatType
    {
        LEFT,
        RIGHT,
        CENTER
    }
}
