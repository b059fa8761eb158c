namespace Project.Enums.Control
{
    /// <summary>
    /// The names of the module regions.
    /// </summary>
    public static class RegionNames
    {
        public const string Extract_SwitchFunction = "Extract_SwitchFunction";
        public const string Reinstall_MainView = "Reinstall_MainView";
        public const string Repair_MainView = "Repair_MainView";
        public const string Recover_SwitchFunction = "Recover_SwitchFunction";
        public const string DataManager_SwitchFunction = "DataManager_SwitchFunction";
    }
}
