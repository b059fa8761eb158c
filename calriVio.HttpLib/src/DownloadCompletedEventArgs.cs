/*
 * Carries the outcome of a download: the save path, the MD5 text and the final state, all fixed at
 * construction, plus an HTTP status code that can be set afterwards.
 */
using Core.Downloader.Business.Contract.Enums;
using System;

namespace calriVio.HttpLib
{
    public class DownloadCompletedEventArgs : EventArgs
    {
        public DownloadCompletedEventArgs(string savePath, string md5, DownloadState downloadState)
        {
            SavePath = savePath;
            MD5 = md5;
            DownloadState = downloadState;
        }

        /// <summary>
        /// HTTP状态
        /// </summary>
        public int HttpStatusCode { set; get; }

        /// <summary>
        /// 文件保存的路径
        /// </summary>
        public string SavePath { get; }

        /// <summary>
        /// 文件MD5
        /// </summary>
        public string MD5 { get; }

        public DownloadState DownloadState { get; }
    }
}
