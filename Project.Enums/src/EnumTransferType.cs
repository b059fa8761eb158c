namespace Project.Enums
{
    /// <summary>
    /// What a transfer between two phones carries.
    /// </summary>
    public enum EnumTransferType
    {
        WhatsApp
    }
}
