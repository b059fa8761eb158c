using System.Windows.Controls;

namespace CustomControls.Controls
{
    /// <summary>
    /// The main window's drop-down menu.
    /// </summary>
    public class CustomMenu : ContextMenu
    {
    }
}
