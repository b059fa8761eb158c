namespace Module.Base.Enums
{
    /// <summary>
    /// The phone brands; the names go into resource keys and are compared with brand descriptions.
    /// </summary>
    public enum BrandEnum
    {
        Not,
        Samsung,
        Xiaomi,
        Redmi,
        POCO,
        OnePlus,
        HUAWEI,
        Nokia,
        Motorola,
        Indian
    }

    /// <summary>
    /// The variant of a Samsung guide: with a home button, without, or with Bixby and home.
    /// </summary>
    public enum OperateEnum
    {
        Samsung_With_Home,
        Samsung_Without_Home,
        Samsung_With_Bixby_Home
    }

    /// <summary>
    /// The step guide to show.
    /// </summary>
    public enum GuideEnum
    {
        Download,
        Recovery,
        Recovery_Fix,
        Wipe
    }

    /// <summary>
    /// Resource keys of the guide texts, read by name.
    /// </summary>
    public enum ResourceItem
    {
        EmergencyAssistance_Problems_Process_Touch,
        Repair_Recovery_Guide_Feedback,
        Repair_Recovery_Guide_Title,
        Repair_Flash_Guide_Downloading,
        Repair_Flash_Downloading_NotConnect_Tip,
        Fix_System_Xiaomi_NotDevice_Tip,
        Fix_System_Xiaomi_MoreDevice_Tip
    }
}
