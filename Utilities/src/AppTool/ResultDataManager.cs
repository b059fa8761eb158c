using System.Collections.Generic;

namespace Utilities.AppTool
{
    public enum TransmissionType
    {
        ChatExport,
        pc2iDevice,
        CopyFile
    }

    public enum EnumTransferResult
    {
        Success,
        Failed,
        Skipped,
        cancel,
        SourceFileIsEmpty,
        SourceFileNameIsEmpty,
        ExportFailed
    }

    /// <summary>
    /// One item of a transfer that did not simply succeed, with what happened to it.
    /// </summary>
    public class ResultData
    {
        public TransmissionType Type { get; set; }
        public EnumTransferResult Result { get; set; }
        public object Item { get; set; }
    }

    /// <summary>
    /// The results of the current transfer: the count of items that reached their target and a
    /// record of each item that failed, was skipped or cancelled. ClearRecord starts a new one.
    /// </summary>
    public class ResultDataManager
    {
        private static ResultDataManager _instance = new ResultDataManager();
        private readonly object _lock = new object();

        public static ResultDataManager Instance
        {
            get { return _instance; }
        }

        public static void ClearRecord()
        {
            _instance = new ResultDataManager();
        }

        public List<ResultData> ResultList { get; } = new List<ResultData>();

        public int SuccessCount { get; private set; }

        public int FailedCount
        {
            get
            {
                lock (_lock)
                {
                    return ResultList.FindAll(p => p.Result != EnumTransferResult.Success).Count;
                }
            }
        }

        public int TotalCount
        {
            get { return SuccessCount + FailedCount; }
        }

        public void AddSuccessCount(int count)
        {
            lock (_lock)
            {
                SuccessCount += count;
            }
        }

        public void Record(TransmissionType type, EnumTransferResult result, object item)
        {
            lock (_lock)
            {
                ResultList.Add(new ResultData { Type = type, Result = result, Item = item });
            }
        }
    }
}
