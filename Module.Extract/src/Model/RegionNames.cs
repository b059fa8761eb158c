// The pages import Module.Extract.Model beside Project.Enums.Control, which holds the program's
// region names: an unqualified RegionNames in them is the module's.
global using RegionNames = Module.Extract.Model.RegionNames;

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
        public const string ExtractSwitchFunction = Project.Enums.Control.RegionNames.Extract_SwitchFunction;
    }
}
