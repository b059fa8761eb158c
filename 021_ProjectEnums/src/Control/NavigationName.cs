namespace Project.Enums.Control
{
    /// <summary>
    /// The names views are registered and navigated to under.
    /// </summary>
    public static class NavigationName
    {
        public const string ModuleEntry_HomePage = "ModuleEntry_HomePage";

        // The repair module's pages, as its container registers them.
        public const string Repair_MainView = "Repair_MainView";
        public const string Repair_HomeView = "Repair_HomeView";
        public const string Repair_ConnectView = "Repair_ConnectView";
        public const string Repair_SystemBrandView = "Repair_SystemBrandView";
        public const string Repair_AndroidConnectView = "Repair_AndroidConnectView";
        public const string Repair_WebDownloadAndroidRomView = "Repair_WebDownloadAndroidRomView";
        public const string Repair_DownloadAndroidRomView = "Repair_DownloadAndroidRomView";
        public const string Repair_DownloadAndroidRomCompleteView = "Repair_DownloadAndroidRomCompleteView";
        public const string Repair_FlashRomView = "Repair_FlashRomView";
        public const string Repair_FlashRomCompleteView = "Repair_FlashRomCompleteView";
        public const string Repair_RepairFeatureView = "Repair_RepairFeatureView";

        // The names the repair pages navigate to, each the page that does that step.
        public const string Repair_Home = Repair_HomeView;
        public const string Repair_Guide_Device = Repair_HomeView;
        public const string Repair_MainView_1 = Repair_ConnectView;
        public const string Repair_Guide_Rom = Repair_SystemBrandView;
        public const string Repair_Detect = Repair_AndroidConnectView;
        public const string Repair_Web_Download_Rom = Repair_WebDownloadAndroidRomView;
        public const string Repair_Phone_Model_Select = Repair_WebDownloadAndroidRomView;
        public const string Repair_MainView_2 = Repair_DownloadAndroidRomView;
        public const string Repair_Android_Connect = Repair_DownloadAndroidRomView;
        public const string Repair_Flash_Root = Repair_DownloadAndroidRomCompleteView;
        public const string Repair_Failed = Repair_DownloadAndroidRomCompleteView;
        public const string Repair_Repair_Android = Repair_RepairFeatureView;
        public const string Repair_Erase_Android_Device = Repair_FlashRomView;
        public const string Repair_Flash_Complete = Repair_FlashRomCompleteView;
        // Requested by the firmware-code page when there is no internet; no page serves it.
        public const string InstallDriver = "InstallDriver";
    }
}
