namespace Project.Enums.Control
{
    /// <summary>
    /// The names dialog windows are registered and opened under.
    /// </summary>
    public enum DialogWindowName
    {
        CouponWindow,
        ConnectDeviceWindow
    }
}
