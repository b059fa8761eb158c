namespace Project.AndroidData.Connect
{
    public enum DeviceStatus
    {
        /// <summary>
        /// adb sees the phone but it is offline
        /// </summary>
        Offline,

        /// <summary>
        /// adb sees the phone but USB debugging is not allowed on it yet
        /// </summary>
        Unauthorized,

        /// <summary>
        /// connected through the adb driver
        /// </summary>
        Driver,

        /// <summary>
        /// connected over USB in MTP mode only
        /// </summary>
        MTP,
    }
}
