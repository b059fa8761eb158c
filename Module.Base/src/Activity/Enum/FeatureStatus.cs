namespace Module.Base.Activity.Enum
{
    /// <summary>
    /// The licence state of a bought feature, as the licence server granted it.
    /// </summary>
    public enum FeatureStatus
    {
        Available,
        Expired,
        OutOfPCLimit
    }

    /// <summary>
    /// The eight functions the licence covers (feature codes 35-001..35-008); None means all of them.
    /// </summary>
    public enum FunctionModel
    {
        None,
        Recover_Lost_Data,
        Extract_Importtant_Data,
        Repair_System_Problem,
        Upgrade_OS,
        Remove_FRP_Lock,
        Bypass_FRP_Lock,
        Clear_System_Cache,
        Manage_Device_Data
    }

    /// <summary>
    /// Where the limit dialog was opened from.
    /// </summary>
    public enum OpenFrom
    {
        Page,
        Menu
    }
}
