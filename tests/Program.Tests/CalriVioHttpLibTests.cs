using calriVio.HttpLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Program.Tests
{
    public class CalriVioHttpLibTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("httplib").FullName;
        // Large enough that its download outlasts the first progress report and a stop.
        private readonly byte[] content = new byte[32 << 20];
        private readonly FirmwareServer.FirmwareServer server;

        public CalriVioHttpLibTests()
        {
            new Random(7).NextBytes(content);
            string served = Directory.CreateDirectory(Path.Combine(folder, "served")).FullName;
            File.WriteAllBytes(Path.Combine(served, "rom.zip"), content);
            server = new FirmwareServer.FirmwareServer(served);
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DownloadSavesTheFileAndReportsProgress()
        {
            Downloader downloader = new Downloader();
            List<DownloadingInfoEventArgs> reports = new List<DownloadingInfoEventArgs>();
            downloader.DownloadingCallback += (s, e) => reports.Add(e);
            string savePath = Path.Combine(folder, "rom.zip");

            Assert.True(downloader.Download(server.Url + "/rom.zip", savePath));

            Assert.True(content.AsSpan().SequenceEqual(File.ReadAllBytes(savePath)));
            Assert.False(File.Exists(savePath + ".download"));
            Assert.NotEmpty(reports);
            Assert.All(reports, r => Assert.InRange(r.CurrentProgressInPercent, 0, 100));
        }

        [Fact]
        public void DownloadResumesAPartialFileWithARangeRequest()
        {
            string savePath = Path.Combine(folder, "rom.zip");
            // Zeros, where the file differs: they stay only when the rest alone is asked for.
            File.WriteAllBytes(savePath + ".download", new byte[30_000]);

            Assert.True(new Downloader().Download(server.Url + "/rom.zip", savePath));

            byte[] saved = File.ReadAllBytes(savePath);
            Assert.Equal(content.Length, saved.Length);
            Assert.True(saved.AsSpan(0, 30_000).SequenceEqual(new byte[30_000]));
            Assert.True(saved.AsSpan(30_000).SequenceEqual(content.AsSpan(30_000)));
        }

        [Fact]
        public void StopEndsTheDownloadAndRemovesThePartialFile()
        {
            Downloader downloader = new Downloader();
            string savePath = Path.Combine(folder, "rom.zip");
            ManualResetEventSlim started = new ManualResetEventSlim();
            downloader.DownloadingCallback += (s, e) => started.Set();
            Task<bool> download = Task.Run(() => downloader.Download(server.Url + "/rom.zip", savePath));
            Assert.True(started.Wait(10_000));

            downloader.Stop();

            Assert.True(download.Wait(10_000));
            Assert.False(download.Result);
            Assert.False(File.Exists(savePath + ".download"));
            Assert.False(File.Exists(savePath));
        }

        [Fact]
        public void PauseThenStartResumesTheDownload()
        {
            Downloader downloader = new Downloader();
            string savePath = Path.Combine(folder, "rom.zip");
            ManualResetEventSlim started = new ManualResetEventSlim();
            downloader.DownloadingCallback += (s, e) => started.Set();
            Task<bool> download = Task.Run(() => downloader.Download(server.Url + "/rom.zip", savePath));
            Assert.True(started.Wait(10_000));

            downloader.Pause();
            Thread.Sleep(500);
            downloader.Start();

            Assert.True(download.Wait(30_000));
            Assert.True(download.Result);
            Assert.True(content.AsSpan().SequenceEqual(File.ReadAllBytes(savePath)));
        }

        [Fact]
        public void DownloadOfAMissingFileGivesFalse()
        {
            Assert.False(new Downloader().Download(server.Url + "/none.zip", Path.Combine(folder, "none.zip")));
        }
    }
}
