namespace Project.Enums.Control
{
    /// <summary>
    /// The names views are registered and navigated to under.
    /// </summary>
    public static class NavigationName
    {
        public const string ModuleEntry_HomePage = "ModuleEntry_HomePage";
        public const string Extract_MainView = "Extract_MainView";
        public const string DisLaunchDevice_Connect_WithOutData = "DisLaunchDevice_Connect_WithOutData";
        public const string DataTransfer_IntoRescue_NotConnected = "DataTransfer_IntoRescue_NotConnected";
        public const string DS_Auto_Connect = "DS_Auto_Connect";
        public const string DS_Auto_Start = "DS_Auto_Start";
        public const string DS_LaunchDevice_AutoTransferring = "DS_LaunchDevice_AutoTransferring";
        public const string Complete_Page = "Complete_Page";
        public const string Extract_FrontPage = "Extract_FrontPage";
        public const string SystemBrokenPhoneView = "SystemBrokenPhoneView";
        public const string ExtractBrokenSelection = "ExtractBrokenSelection";
        public const string Extract_InputSamCode = "Extract_InputSamCode";
        public const string Extract_IntoRecoveryGuide = "Extract_IntoRecoveryGuide";
        public const string Extract_BrokenContent = "Extract_BrokenContent";
        public const string Extract_ModeSelect = "Extract_ModeSelect";
        public const string DownloadAndroidRom = "DownloadAndroidRom";
        public const string ReinstallRomPathConfirm = "ReinstallRomPathConfirm";
        public const string Extract_GuidePage = "Extract_GuidePage";
        public const string Extract_IntoDownloadMode_tips = "Extract_IntoDownloadMode_tips";
        public const string FlashRomComplete = "FlashRomComplete";
        public const string Extract_RomNotFound = "Extract_RomNotFound";
        public const string Extract_TryAgainAtLater = "Extract_TryAgainAtLater";
        public const string PDAListView = "PDAListView";
        public const string Extract_PromptPDAMatch = "Extract_PromptPDAMatch";
        public const string Extract_PromptPDANotMatch = "Extract_PromptPDANotMatch";
        public const string ReConnectDevice = "ReConnectDevice";
        public const string UnconnectView = "UnconnectView";
        public const string ResultView = "ResultView";
        public const string StepGuideView = "StepGuideView";
        public const string EmergencyAssistance = "EmergencyAssistance";
        public const string Backups_WhatsApp_Restore = "Backups_WhatsApp_Restore";
        public const string Data_Upgrade = "Data_Upgrade";
        public const string Message_Delete = "Message_Delete";
        public const string Module_DataRecovery = "Module_DataRecovery";
        public const string Module_ExtractData = "Module_ExtractData";
        public const string Module_SystemRepair = "Module_SystemRepair";
        public const string Module_OSUpgrade = "Module_OSUpgrade";
        public const string Module_FRPUnlock = "Module_FRPUnlock";
        public const string Module_FRPBypass = "Module_FRPBypass";
        public const string Module_RemoveAd = "Module_RemoveAd";
        public const string Module_DataManager = "Module_DataManager";
        public const string Module_SpaceCleaner = "Module_SpaceCleaner";
        public const string Module_DataMover = "Module_DataMover";
        public const string Module_WhatsAppTransfer = "Module_WhatsAppTransfer";

        // The shell's names for the same modules (the current module is compared with both).
        public const string RecoverIndex = Module_DataRecovery;
        public const string ExtractIndex = Module_ExtractData;
        public const string RepairIndex = Module_SystemRepair;
        public const string Reinstall = Module_OSUpgrade;
        public const string Unlock = Module_FRPUnlock;
        public const string Bypass = Module_FRPBypass;
        public const string Clean = Module_RemoveAd;
        public const string DataManage = Module_DataManager;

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

        // The recover and device manager modules' pages.
        public const string Recover_MainView = "Recover_MainView";
        public const string Recover_Home = "Recover_Home";
        public const string Recover_WhatsAppDataDisPlay = "Recover_WhatsAppDataDisPlay";
        public const string Recover_SwitchFunction = "Recover_SwitchFunction";
        public const string Recover_Complete = "Recover_Complete";
        public const string DataManager_MainView = "DataManager_MainView";
        public const string WhatsappManagerNotConnect = "WhatsappManagerNotConnect";
        public const string WhatsappManagerHasData = "WhatsappManagerHasData";
        public const string SelectQuality = "SelectQuality";
        // The WhatsApp data page asks for this name in the extract module's region on an item's
        // click; no page is registered under it.
        public const string Extract_SwitchFunction = "Extract_SwitchFunction";
    }
}
