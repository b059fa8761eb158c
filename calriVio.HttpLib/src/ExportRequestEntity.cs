namespace calriVio.HttpLib
{
    /// <summary>
    /// 导出请求包含参数
    /// </summary>
    public class ExportRequestEntity
    {
        /// <summary>
        /// 设备请求地址
        /// </summary>
        public string requestUrl { get; set; }

        /// <summary>
        /// 设备导出地址
        /// </summary>
        public string exportUrl { get; set; }
        
        /// <summary>
        /// 本地导出地址
        /// </summary>
        public string exportLocal { get; set; }

        /// <summary>
        /// 设备Ip
        /// </summary>
        public string ip { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long fileSize { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string fileName { get; set; }

        /// <summary>
        /// A creation time stored as a long; its unit is not defined here.
        /// </summary>
        public long PhotoCreateTime { get; set; }
    }
}
