using System;
using System.Diagnostics;

namespace Utilities.ProcessOperation
{
    public static class ProcessTool
    {
        /// <summary>
        /// Kills every running process with this name; one that has already exited is skipped.
        /// </summary>
        public static void KillProcess(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                try
                {
                    process.Kill(true);
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("KillProcess " + processName + ": " + ex.Message);
                }
                finally
                {
                    process.Dispose();
                }
            }
        }
    }
}
