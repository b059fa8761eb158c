namespace Project.Enums.Control
{
    /// <summary>
    /// The names views are registered and navigated to under.
    /// </summary>
    public static class NavigationName
    {
        public const string ModuleEntry_HomePage = "ModuleEntry_HomePage";
    }
}
