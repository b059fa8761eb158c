/*
 * Lists tracing event pages; only DK_Main has an explicit value, and each later member counts up
 * by one from it.
 */
namespace Core.Tracing.Enum
{
    public enum EventPage
    {
        DK_Main = 0,
        Main,
        DataDisplay,
        Transmission,
        CheckRoot,
        UnRoot,
        Rooting,
        RootFailed,
        NotConnect,
        Connecting,
        Connected,
        Brand,
        Firmware_Download,
        Firmware_DownloadCompleted,
        Firmware_Flash,
        Firmware_FlashCompleted,
        Completed,
        Login,
        List,
        Auth,
        Wiping,
        Select_Version,
        EnterRecoveryMode,
        FRP_Removing,
        FRP,
        Cleaning,
        /// <summary>
        /// Guide ends up as 26, and inserting a member above it shifts every later number.
        /// </summary>
        Guide
    }
}
