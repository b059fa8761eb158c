using Core.Downloader.Business.Contract;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Core.Downloader.Business.Observer
{
    /// <summary>
    /// Measures the speed over the last maxSampleCount buffers received.
    /// </summary>
    public class DownloadSpeedMonitor
    {
        private readonly int maxSampleCount;
        private readonly Queue<KeyValuePair<long, int>> samples = new Queue<KeyValuePair<long, int>>();
        private readonly Stopwatch clock = Stopwatch.StartNew();

        public DownloadSpeedMonitor(int maxSampleCount)
        {
            this.maxSampleCount = maxSampleCount;
        }

        public void Attach(IDownload download)
        {
            download.DataReceived += args =>
            {
                lock (samples)
                {
                    samples.Enqueue(new KeyValuePair<long, int>(clock.ElapsedMilliseconds, args.Count));
                    while (samples.Count > maxSampleCount)
                    {
                        samples.Dequeue();
                    }
                }
            };
        }

        public int GetCurrentBytesPerSecond()
        {
            lock (samples)
            {
                if (samples.Count == 0)
                {
                    return 0;
                }
                long milliseconds = System.Math.Max(1, clock.ElapsedMilliseconds - samples.Peek().Key);
                return (int)(samples.Sum(s => (long)s.Value) * 1000 / milliseconds);
            }
        }
    }
}
