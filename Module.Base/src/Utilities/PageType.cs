namespace Module.Base.Utilities
{
    /// <summary>
    /// The page a licence check or a purchase comes from; it picks the buy link and the tracking.
    /// </summary>
    public enum PageType
    {
        Activate,
        Activate_Recovery,
        Activate_Extract,
        Activate_Fix,
        Activate_Reinstall,
        Activate_Clean,
        Activate_Remove,
        Activate_Bypass,
        Activate_Manager,
        Recovery_Lock,
        Extract_Lock,
        Fix_Lock,
        ReinstallOS_Lock,
        CleanSystem_Lock,
        ByPass_Lock,
        DeviceManage_Lock,
        Remove_Lock,
        SIMcardRecovery,
        Extracted,
        RecoveryGuide,
        SmallToolBox,
        DataClone,
        WhatsAppToiOSDevice,
        Repair_Erase_Android,
        Login_To_Repair,
        Extract,
        RecoverDevice
    }
}
