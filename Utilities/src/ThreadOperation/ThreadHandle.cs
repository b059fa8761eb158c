namespace Utilities.ThreadOperation
{
    /// <summary>
    /// Handed to whoever is told that a running task is skipped; IsHandled says it stopped its work.
    /// </summary>
    public class ThreadHandle
    {
        public bool IsHandled { get; set; }
    }
}
