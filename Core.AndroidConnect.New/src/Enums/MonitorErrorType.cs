namespace Core.AndroidConnect.New.Enums
{
    public enum MonitorErrorType
    {
        /// <summary>
        /// adb.exe could not be run
        /// </summary>
        AdbFailed,

        /// <summary>
        /// the USB devices could not be listed
        /// </summary>
        UsbFailed,
    }
}
