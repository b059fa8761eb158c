namespace Project.AndroidData.Connect.Enums
{
    /// <summary>
    /// What a connecting phone is waiting for
    /// </summary>
    public enum ConnectMessageType
    {
        /// <summary>
        /// the phone asks the user to allow USB debugging
        /// </summary>
        Unauthorized,

        /// <summary>
        /// adb cannot talk to the phone
        /// </summary>
        Offline,

        /// <summary>
        /// the phone's information is being read
        /// </summary>
        ReadDeviceInfo,
    }
}
