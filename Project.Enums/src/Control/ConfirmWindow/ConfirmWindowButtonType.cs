namespace Project.Enums.Control.ConfirmWindow
{
    /// <summary>
    /// The buttons of a confirmation window. The code names some of them two ways; those share a value.
    /// </summary>
    public enum ConfirmWindowButtonType
    {
        OK,
        Ok = OK,
        OK_Cancel,
        OKAndCancel = OK_Cancel,
        YesNo,
        YesAndNo = YesNo,
        Center
    }
}
