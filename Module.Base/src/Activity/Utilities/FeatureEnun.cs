namespace Module.Base.Activity.Utilities
{
    /// <summary>
    /// The kind of an order (the server's LimitFeature text): one feature, the toolkit, or the full
    /// toolkit. The names are compared with the server's text.
    /// </summary>
    public enum FeatureEnun
    {
        feature,
        fullToolkit,
        Toolkit
    }
}
