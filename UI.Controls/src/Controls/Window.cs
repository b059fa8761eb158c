namespace CustomControls.Controls
{
    /// <summary>
    /// The program's window, a plain WPF window.
    /// </summary>
    public class Window : System.Windows.Window
    {
    }
}
