namespace Core.Downloader.Business.Contract.Enums
{
    public enum DownloadState
    {
        Initialized,
        Running,
        Finished,
        Stopped
    }
}
