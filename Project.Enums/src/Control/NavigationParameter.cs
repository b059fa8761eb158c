namespace Project.Enums.Control
{
    /// <summary>
    /// The keys of the parameters handed from page to page. The guide parameter is written under five
    /// names and read under CommonParam, and the module parameter under two: those names share a value.
    /// </summary>
    public enum NavigationParameter
    {
        CommonParam,
        GuideParameter = CommonParam,
        GuideParameterKey = CommonParam,
        EnterRecoveryModule = CommonParam,
        Parameter = CommonParam,
        GuideData = CommonParam,
        RegionHost,
        SimpleExportItemsInfoKey = RegionHost,
        IsHomeToUnConnectView
    }
}
