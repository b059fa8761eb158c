using Microsoft.Win32;
using System.Collections.Generic;

namespace Utilities.FileFolderDialog
{
    public static class ChooseDialogTool
    {
        /// <summary>
        /// Asks the user for a file (or several) matching filter, e.g. "(*.zip)|*.zip"; the list is
        /// empty when the dialog is cancelled.
        /// </summary>
        public static List<string> OpenSelectFileDialog(string filter, bool multiselect = false)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Filter = filter,
                Multiselect = multiselect
            };
            List<string> files = new List<string>();
            if (dialog.ShowDialog() == true)
            {
                files.AddRange(dialog.FileNames);
            }
            return files;
        }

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
