namespace Service.Export.Enums
{
    /// <summary>
    /// Where the data sent to an Android phone comes from.
    /// </summary>
    public enum EExportType
    {
        PCToAndroid,
        AppleToAndroid,
        AndroidToAndroid
    }
}
