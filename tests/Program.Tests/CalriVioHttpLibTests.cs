using calriVio.HttpLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Program.Tests
{
    public class CalriVioHttpLibTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("httplib").FullName;
        private readonly byte[] content = Enumerable.Range(0, 100_000).Select(i => (byte)(i * 7)).ToArray();

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DownloadSavesTheFileAndReportsProgress()
        {
            using (LocalHttpServer server = new LocalHttpServer(new Dictionary<string, byte[]> { ["rom.zip"] = content }, 5))
            {
                Downloader downloader = new Downloader();
                List<DownloadingInfoEventArgs> reports = new List<DownloadingInfoEventArgs>();
                downloader.DownloadingCallback += (s, e) => reports.Add(e);
                string savePath = Path.Combine(folder, "rom.zip");

                Assert.True(downloader.Download(server.Url("rom.zip"), savePath));

                Assert.Equal(content, File.ReadAllBytes(savePath));
                Assert.False(File.Exists(savePath + ".download"));
                Assert.NotEmpty(reports);
                Assert.All(reports, r => Assert.InRange(r.CurrentProgressInPercent, 0, 100));
            }
        }

        [Fact]
        public void DownloadResumesAPartialFileWithARangeRequest()
        {
            using (LocalHttpServer server = new LocalHttpServer(new Dictionary<string, byte[]> { ["rom.zip"] = content }))
            {
                string savePath = Path.Combine(folder, "rom.zip");
                File.WriteAllBytes(savePath + ".download", content.Take(30_000).ToArray());

                Assert.True(new Downloader().Download(server.Url("rom.zip"), savePath));

                Assert.Equal(content, File.ReadAllBytes(savePath));
                Assert.Contains("bytes=30000-99999", server.Ranges);
            }
        }

        [Fact]
        public void DownloadWithoutOverwriteWritesStraightToTheTarget()
        {
            using (LocalHttpServer server = new LocalHttpServer(new Dictionary<string, byte[]> { ["rom.zip"] = content }))
            {
                string savePath = Path.Combine(folder, "rom.zip");
                File.WriteAllBytes(savePath, content.Take(50_000).ToArray());

                Assert.True(new Downloader().Download(server.Url("rom.zip"), savePath, false));

                Assert.Equal(content, File.ReadAllBytes(savePath));
            }
        }

        [Fact]
        public void StopEndsTheDownloadAndRemovesThePartialFile()
        {
            using (LocalHttpServer server = new LocalHttpServer(new Dictionary<string, byte[]> { ["rom.zip"] = content }, 100))
            {
                Downloader downloader = new Downloader();
                string savePath = Path.Combine(folder, "rom.zip");
                ManualResetEventSlim started = new ManualResetEventSlim();
                downloader.DownloadingCallback += (s, e) => started.Set();
                Task<bool> download = Task.Run(() => downloader.Download(server.Url("rom.zip"), savePath));
                Assert.True(started.Wait(10_000));

                downloader.Stop();

                Assert.True(download.Wait(10_000));
                Assert.False(download.Result);
                Assert.False(File.Exists(savePath + ".download"));
                Assert.False(File.Exists(savePath));
            }
        }

        [Fact]
        public void DownloadOfAMissingFileGivesFalse()
        {
            using (LocalHttpServer server = new LocalHttpServer(new Dictionary<string, byte[]>()))
            {
                Assert.False(new Downloader().Download(server.Url("none.zip"), Path.Combine(folder, "none.zip")));
            }
        }

        [Fact]
        public void DownloadBaseDownloadsThroughTheEngineAndPassesProgressOn()
        {
            using (LocalHttpServer server = new LocalHttpServer(new Dictionary<string, byte[]> { ["rom.zip"] = content }))
            {
                IDownload download = new DownloadBase();
                List<string> taskIds = new List<string>();
                DownloadRequestEntity request = new DownloadRequestEntity { TaskId = "task-1", Url = server.Url("rom.zip") };

                Assert.True(download.DownloadFile(request, folder, "rom.zip", (percent, size, speed, taskId) => taskIds.Add(taskId)));
                Assert.True(download.DownloadFile(server.Url("rom.zip"), Path.Combine(folder, "copy.zip")));

                Assert.Equal(content, File.ReadAllBytes(Path.Combine(folder, "rom.zip")));
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(folder, "copy.zip")));
                Assert.Contains("task-1", taskIds);
                Assert.False(download.DownloadFile(server.Url("none.zip"), Path.Combine(folder, "none.zip")));
            }
        }
    }
}
