namespace Project.Enums.Control
{
    /// <summary>
    /// The phone brands the Android connection guide shows a tile for.
    /// </summary>
    public enum BrandType
    {
        Samsung,
        HuaWei,
        Xiaomi,
        Android
    }
}
