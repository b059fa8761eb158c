namespace Core.Downloader.Business.Utils
{
    /// <summary>
    /// A run of bytes of the file, from Start, Length bytes long.
    /// </summary>
    public class DownloadRange
    {
        public DownloadRange(long start, long length)
        {
            Start = start;
            Length = length;
        }

        public long Start { get; }

        public long Length { get; }
    }
}
