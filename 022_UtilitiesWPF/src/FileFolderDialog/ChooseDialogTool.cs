using Microsoft.Win32;

namespace Utilities.FileFolderDialog
{
    public static class ChooseDialogTool
    {
        /// <summary>
        /// Lets the user pick a folder, starting in initialPath; empty when the dialog is cancelled.
        /// </summary>
        public static string OpenSelectFolderDialog(string initialPath)
        {
            OpenFolderDialog dialog = new OpenFolderDialog { InitialDirectory = initialPath };
            return dialog.ShowDialog() == true ? dialog.FolderName : string.Empty;
        }
    }
}
