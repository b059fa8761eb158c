using System;

namespace calriVio.HttpLib
{
    /// <summary>
    /// The program's download facade.
    /// </summary>
    public interface IDownload
    {
        bool DownloadFile(string downloadUrl, string savePath);

        bool DownloadFile(DownloadRequestEntity downloadReqEntity, string saveDir, string fileName, Action<double, long, double, string> progress);

        void Stop();

        void Pause();

        void Start();
    }
}
