using System.Threading;

namespace calriVio.HttpLib
{
    /// <summary>
    /// Per-task control flags, a cancellation source and a wait handle shared between the caller
    /// and the worker.
    /// </summary>
    public class TaskModel
    {
        /// <summary>
        /// Backing fields with no locking, so readers on other threads may see a changed value
        /// late.
        /// </summary>
        private bool _isSkip;
        private bool _isSuspend;
        
        /// <summary>
        /// 任务id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 取消事件
        /// </summary>
        public CancellationTokenSource cts { get; set; }

        /// <summary>
        /// 当前传输的数据类型 
        /// </summary>
        public int TransferDataType { get; set; }

        /// <summary>
        /// 是否暂停当前任务
        /// </summary>
        public bool IsSkip { get => _isSkip; set => _isSkip = value; }

        /// <summary>
        /// 是否暂停所有任务
        /// </summary>
        public bool IsSuspend { get => _isSuspend; set => _isSuspend = value; }

        /// <summary>
        /// 事件
        /// </summary>
        public AutoResetEvent AutoReset { get; set; }
    }
}
