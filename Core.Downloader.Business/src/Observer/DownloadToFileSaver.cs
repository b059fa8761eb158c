using Core.Downloader.Business.Contract;
using Core.Downloader.Business.Contract.Events;
using System;
using System.IO;

namespace Core.Downloader.Business.Observer
{
    /// <summary>
    /// Writes what an attached download receives into the file, each buffer at its place, and
    /// tells when the download has finished.
    /// </summary>
    public class DownloadToFileSaver : IDisposable
    {
        private readonly FileInfo file;
        private readonly object sync = new object();
        private FileStream stream;
        private bool disposed;

        public DownloadToFileSaver(FileInfo file)
        {
            this.file = file;
        }

        public event DownloadEventHandler DownloadCompletedEvent;

        public void Attach(IDownload download)
        {
            download.DownloadStarted += args => Write(args.Offset, null, 0, true);
            download.DataReceived += args => Write(args.Offset, args.Data, args.Count, false);
            download.DownloadCompleted += args =>
            {
                lock (sync)
                {
                    stream?.Flush();
                }
                DownloadCompletedEvent?.Invoke(args);
            };
        }

        private void Write(long offset, byte[] data, int count, bool truncate)
        {
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }
                if (stream == null)
                {
                    Directory.CreateDirectory(file.DirectoryName);
                    stream = new FileStream(file.FullName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
                }
                if (truncate)
                {
                    stream.SetLength(offset);
                }
                stream.Position = offset;
                stream.Write(data ?? Array.Empty<byte>(), 0, count);
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                disposed = true;
                stream?.Dispose();
                stream = null;
            }
        }
    }
}
