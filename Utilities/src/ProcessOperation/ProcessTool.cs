using System;
using System.Diagnostics;

namespace Utilities.ProcessOperation
{
    public static class ProcessTool
    {
        /// <summary>
        /// Starts fileName with arguments and returns without waiting for it; a failure to start
        /// goes to errorCallback.
        /// </summary>
        public static void RunProgress(string fileName, string arguments, bool useShellExecute, Action<Exception> errorCallback)
        {
            try
            {
                Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = useShellExecute })?.Dispose();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("RunProgress " + fileName + ": " + ex.Message);
                errorCallback?.Invoke(ex);
            }
        }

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
