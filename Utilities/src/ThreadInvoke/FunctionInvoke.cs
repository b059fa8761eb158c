using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Utilities.ThreadInvoke
{
    /// <summary>
    /// Runs work on a background thread, on a task, or on the UI thread.
    /// </summary>
    public static class FunctionInvoke
    {
        /// <summary>
        /// The UI thread's context; the application sets it when it starts. Without one,
        /// InvokeByMainThread runs the action on the calling thread.
        /// </summary>
        public static SynchronizationContext MainContext { get; set; }

        /// <summary>
        /// Runs the action on a new background thread. An exception goes to errorCallback with
        /// its message; callback runs after the action, with true when it did not fail.
        /// </summary>
        public static Thread InvokeByThread(Action action, string taskName = null, Action<string> errorCallback = null, Action<bool> callback = null)
        {
            Thread thread = new Thread(() =>
            {
                bool result = false;
                try
                {
                    action();
                    result = true;
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning((taskName ?? "InvokeByThread") + ": " + ex);
                    errorCallback?.Invoke(ex.Message);
                }
                finally
                {
                    callback?.Invoke(result);
                }
            });
            thread.IsBackground = true;
            thread.Name = taskName;
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Runs the action on a task after delay milliseconds. An exception goes to errorCallback
        /// with its message; callback runs after the action, with true when it did not fail.
        /// </summary>
        public static Task InvokeByTaskFactory(Action action, int delay = 0, TaskCreationOptions options = TaskCreationOptions.None, Action<string> errorCallback = null, Action<bool> callback = null)
        {
            return Task.Factory.StartNew(() =>
            {
                bool result = false;
                try
                {
                    Thread.Sleep(delay);
                    action();
                    result = true;
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("InvokeByTaskFactory: " + ex);
                    errorCallback?.Invoke(ex.Message);
                }
                finally
                {
                    callback?.Invoke(result);
                }
            }, options);
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public static void InvokeByMainThread(Action action)
        {
            SynchronizationContext context = MainContext;
            if (context == null || context == SynchronizationContext.Current)
            {
                action();
            }
            else
            {
                context.Send(_ => action(), null);
            }
        }
    }
}
