namespace Module.Repair
{
    /// <summary>
    /// The resource keys the repair pages read their texts under, and the region the recovery
    /// guide shows its steps in.
    /// </summary>
    public static class StringResources
    {
        public const string Pepair_Search_Rom_Error_Step1 = "Pepair_Search_Rom_Error_Step1";
        public const string Pepair_Search_Rom_Error_Step3 = "Pepair_Search_Rom_Error_Step3";
        public const string Pepair_Search_Rom_Error_Step3_BtnText = "Pepair_Search_Rom_Error_Step3_BtnText";
        public const string Pepair_Search_Rom_Error_Step3_url = "Pepair_Search_Rom_Error_Step3_url";
        public const string Fix_Download_Xiaomi_Step1 = "Fix_Download_Xiaomi_Step1";
        public const string Fix_Download_Xiaomi_Step1_1 = "Fix_Download_Xiaomi_Step1_1";
        public const string Repair_Recovery_Content = "Repair_Recovery_Content";
    }
}
