/*
 * Holds the parameters of one download request: URL, headers, total size, task id, chunk size and
 * a cancellation source, each a plain field-backed property with no checks.
 */
using System.Threading;

namespace calriVio.HttpLib
{
    /// <summary>
    /// 下载请求包含参数
    /// </summary>
    public class DownloadRequestEntity
    {
        private string _url;
        private System.Collections.Generic.IDictionary<string, string> _headers;
        private long _fileSize;
        /// <summary>
        /// DownloadBase fills this with a Guid in "N" form (32 hex digits, no hyphens) and passes
        /// it back in every progress callback.
        /// </summary>
        private string _taskId;
        /// <summary>
        /// DownloadBase sets 1 &lt;&lt; 20, which is 1,048,576 bytes.
        /// </summary>
        private int _chunkSize;
        private CancellationTokenSource _cancelToken;

        /// <summary>
        /// Http下载链接
        /// </summary>
        public string Url { get => _url; set => _url = value; }

        /// <summary>
        /// http请求头实体对象
        /// </summary>
        public System.Collections.Generic.IDictionary<string, string> Headers { get => _headers; set => _headers = value; }

        /// <summary>
        /// 文件总大小
        /// </summary>
        public long FileSize { get => _fileSize; set => _fileSize = value; }

        /// <summary>
        /// 任务id；系统自动生成格式类似于:f420f61b14784079b10c0d273b7c37f1
        /// </summary>
        public string TaskId { get => _taskId; set => _taskId = value; }

        /// <summary>
        /// 分块文件大小(分块下载时候起作用)；单位：字节
        /// </summary>
        public int ChunkSize { get => _chunkSize; set => _chunkSize = value; }

        /// <summary>
        /// 用于取消当前任务用
        /// </summary>
        public CancellationTokenSource CancelToken { get => _cancelToken; set => _cancelToken = value; }
    }
}
