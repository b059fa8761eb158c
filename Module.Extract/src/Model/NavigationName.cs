// The pages import Module.Extract.Model beside Project.Enums.Control: an unqualified NavigationName
// in them is the program's, and Extract.Model.NavigationName names these same pages.
global using NavigationName = Project.Enums.Control.NavigationName;

namespace Module.Extract.Model
{
    /// <summary>
    /// The SIM pages' names for the SIM entry page and the contacts page.
    /// </summary>
    public static class NavigationName
    {
        public const string DS_Auto_Start = Project.Enums.Control.NavigationName.DS_Auto_Start;

        public const string DisLaunchDevice_Connect_WithOutData = Project.Enums.Control.NavigationName.DisLaunchDevice_Connect_WithOutData;
    }
}
