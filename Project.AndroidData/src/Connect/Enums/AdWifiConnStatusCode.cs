namespace Project.AndroidData.Connect.Enums
{
    /// <summary>
    /// Status of a phone connected over Wi-Fi adb
    /// </summary>
    public enum AdWifiConnStatusCode
    {
        Connected,
        Disconnected,
    }
}
