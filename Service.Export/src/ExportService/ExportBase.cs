using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Project.Enums.Data;
using Utilities.Config;
using Utilities.ThreadOperation;

namespace Service.Export.ExportService
{
    /// <summary>
    /// One export run: StartExport runs OnStartExport on the caller's thread and then raises
    /// ExportFinishedEvent. SkipThread (from another thread) pauses the run at its next CheckThread
    /// while the user confirms; a confirmed skip sets IsSkip and calls OnCurretnThreadSkiped.
    /// </summary>
    public abstract class ExportBase
    {
        protected string _deviceNumber;
        protected Dictionary<DataCategory, List<object>> _exportData;
        private readonly ManualResetEventSlim _running = new ManualResetEventSlim(true);

        public event Action<string> ExportItemNameEvent;
        public event Action<double> ExportProgressChangedEvent;
        public event Action<bool> ExportFinishedEvent;

        /// <summary>
        /// The export folder chosen in the export settings, or "Program" in the user's documents.
        /// </summary>
        public static string ExportPath
        {
            get
            {
                string path = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.CommonSetting_ExportLocationFolder);
                if (string.IsNullOrWhiteSpace(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Program");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The folder of a category's exports in the export folder, created.
        /// </summary>
        public static string GetExportPath(DataCategory category)
        {
            string path = Path.Combine(ExportPath, category.ToString());
            Directory.CreateDirectory(path);
            return path;
        }

        protected bool IsSkip { get; private set; }

        public void StartExport()
        {
            bool success = false;
            try
            {
                OnStartExport();
                success = !IsSkip;
            }
            catch (Exception ex)
            {
                WriteError("export failed: " + ex);
            }
            ExportFinishedEvent?.Invoke(success);
        }

        protected abstract void OnStartExport();

        /// <summary>
        /// Asks confirm whether to stop, holding the export at its next check meanwhile.
        /// </summary>
        public void SkipThread(Func<bool> confirm)
        {
            _running.Reset();
            try
            {
                if (confirm == null || confirm())
                {
                    IsSkip = true;
                    OnCurretnThreadSkiped(new ThreadHandle());
                }
            }
            finally
            {
                _running.Set();
            }
        }

        /// <summary>
        /// Told that the export is being skipped, so that it can break off work that blocks.
        /// </summary>
        public virtual void OnCurretnThreadSkiped(ThreadHandle handle)
        {
            handle.IsHandled = true;
        }

        /// <summary>
        /// Waits while a skip is being confirmed; IsSkip tells the outcome.
        /// </summary>
        protected void CheckThread()
        {
            _running.Wait();
        }

        protected void OnExportProgressChangedEvent(double percent)
        {
            ExportProgressChangedEvent?.Invoke(percent);
        }

        protected void OnExportItemNameEvent(string name)
        {
            ExportItemNameEvent?.Invoke(name);
        }

        /// <summary>
        /// The category being exported; no page shows it.
        /// </summary>
        protected void OnExportCategoryEvent(DataCategory category)
        {
        }

        protected void WriteInfo(string message)
        {
            Trace.TraceInformation(GetType().Name + ": " + message);
        }

        protected void WriteWarning(string message)
        {
            Trace.TraceWarning(GetType().Name + ": " + message);
        }

        protected void WriteError(string message)
        {
            Trace.TraceError(GetType().Name + ": " + message);
        }
    }
}
