/*
 * Defines a fixed set of tracing event categories, each pinned to an explicit integer from 0 to 40
 * so its number stays the same if members are reordered.
 */
namespace Core.Tracing.Enum
{
    public enum EventCategory
    {
        /// <summary>
        /// None is 0, so it is the value of an unassigned or default EventCategory.
        /// </summary>
        None = 0,
        ManagerDeviceData = 1,
        OpenOrClose = 2,
        Activate = 3,
        DeviceConnection = 4,
        FeedBack = 5,
        SoftWare_Update = 6,
        Share = 7,
        Recover_WhatsApp = 8,
        Recover_Quick = 9,
        Recover_Deep = 10,
        Recover_SDCard = 11,
        Extract_Device = 12,
        Extract_GoogleWhatsApp = 13,
        Extract_GoogleBackup = 14,
        Extract_GoogleSync = 15,
        Extract_SIMCard = 16,
        FixOS = 17,
        ReinstallOS = 18,
        UnlockScreen = 19,
        BypassFRP = 20,
        SystemClean = 21,
        Christmas_Incoming_2021 = 22,
        Christmas_Countdown_2021 = 23,
        Data_Manager_Homepage = 24,
        DM_Export_Content = 25,
        DM_Add_Content = 26,
        DM_Files = 27,
        DM_Manage_by_Category = 28,
        Support_Window = 29,
        Android_Mover = 30,
        WhatsApp_Manager = 31,
        Back_Up_WhatsApp = 32,
        WhatsApp_to_Device = 33,
        Restore_WhatsApp = 34,
        DataRecovery = 35,
        IOSUI = 36,
        Limitation = 37,
        UserAction = 38,
        WhatsAppSelectQuality = 39,
        /// <summary>
        /// Numbers run without gaps up to 40 here, so the next free number is 41.
        /// </summary>
        WhatsAppToDeviceWhatsAppBackupSelect = 40
    }
}
