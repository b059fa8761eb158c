using System;
using System.IO;
using System.Reflection;
using Service.Export.ExportService;
using Service.Export.Model.SocailModel;
using Utilities.FileOperation;

namespace Service.Export.Tool
{
    /// <summary>
    /// Base of the chat exports: the chats to write (socialDetailModel), the folder (_savePath),
    /// progress over the chats (_index of _count) and the report of each file written; skipping
    /// as every export run does.
    /// </summary>
    public class HistoryExport : ExportBase
    {
        public SocialDetailModel socialDetailModel;
        protected string _savePath;
        protected int _count;
        protected int _index;
        /// <summary>
        /// When set, what the export wrote is removed (no caller stops an export so).
        /// </summary>
        protected bool stopFlag;

        /// <summary>
        /// Percent (0-100) of the chats exported.
        /// </summary>
        public event Action<double> ProgressValueChangedEvent;

        public virtual void HistoryToExport()
        {
            _index = 0;
        }

        protected override void OnStartExport()
        {
            HistoryToExport();
        }

        protected void ProgressValueEvent()
        {
            ProgressValueChangedEvent?.Invoke(_count == 0 ? 100 : _index * 100.0 / _count);
        }

        /// <summary>
        /// A file was written (part number, whether it is the chat's last part, path): its
        /// messages count as exported.
        /// </summary>
        protected bool? OnSignleFileExported(int part, bool isLast, string path)
        {
            return true;
        }

        /// <summary>
        /// Removes everything written into the export folder.
        /// </summary>
        protected void CleanExportPath()
        {
            DirectoryTool.DeleteFolder(_savePath);
        }

        /// <summary>
        /// basePath + suffix (a "\name" folder or a ".ext"), numbered "(1)", "(2)", ... when taken.
        /// </summary>
        protected string GetNewSavePath(string basePath, string suffix)
        {
            string path = (basePath + suffix).Replace('\\', Path.DirectorySeparatorChar);
            string extension = suffix.StartsWith(".") ? suffix : "";
            string stem = path.Substring(0, path.Length - extension.Length);
            for (int i = 1; File.Exists(path) || Directory.Exists(path); i++)
            {
                path = $"{stem}({i}){extension}";
            }
            return path;
        }

        /// <summary>
        /// Copies the images the export pages show (contact, file, video icons) into folder.
        /// </summary>
        protected void ExportResource(string folder)
        {
            Directory.CreateDirectory(folder);
            Assembly assembly = typeof(HistoryExport).Assembly;
            const string prefix = "Service.Export.Tool.Resource.img.";
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.StartsWith(prefix))
                {
                    using (Stream stream = assembly.GetManifestResourceStream(name))
                    using (FileStream file = File.Create(Path.Combine(folder, name.Substring(prefix.Length))))
                    {
                        stream.CopyTo(file);
                    }
                }
            }
        }
    }
}
