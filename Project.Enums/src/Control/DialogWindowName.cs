namespace Project.Enums.Control
{
    /// <summary>
    /// The names dialog windows are registered and opened under.
    /// </summary>
    public enum DialogWindowName
    {
        CouponWindow,
        ConnectDeviceWindow,
        CheckUpdateWindow,
        ExportFomatWindow,
        Failed_Reason_Window,
        MainLimit,
        Optionsmanagement_panel,
        OtherDeviceBrandSelect,
        OtherDeviceRedirectRefurbishWindow,
        PdfTip,
        Preferences,
        RecoverDeviceHint,
        RecoverDeviceSelect,
        RecoverSwitch,
        SelectSamsungProcessWindow,
        SwitchLanguageWindow,
        TrustAndroidWindow,
        UpdateWindow
    }
}
