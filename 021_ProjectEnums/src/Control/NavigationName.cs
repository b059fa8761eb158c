namespace Project.Enums.Control
{
    /// <summary>
    /// The names views are registered and navigated to under.
    /// </summary>
    public static class NavigationName
    {
        public const string ModuleEntry_HomePage = "ModuleEntry_HomePage";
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
    }
}
