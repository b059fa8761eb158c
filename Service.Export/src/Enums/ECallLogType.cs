namespace Service.Export.Enums
{
    public enum ECallLogType
    {
        Unknown,
        InComing,
        OutGoing,
        InComing_Missed,
        InComing_Refused,
        OutGoing_Refused
    }
}
