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
    }
}
