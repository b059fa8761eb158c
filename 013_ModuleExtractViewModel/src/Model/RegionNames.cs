namespace Module.Extract.Model
{
    /// <summary>
    /// The regions of the extract module's main view.
    /// </summary>
    public static class RegionNames
    {
        /// <summary>
        /// Where the pages of the chosen function are shown.
        /// </summary>
        public const string ExtractSwitchFunction = "Extract_SwitchFunction";
    }
}
