using Project.Shell.Utilities;
using Project.Shell.Utilities.UpdateConfig;
using System;
using System.Collections.Generic;
using System.IO;
using Utilities.Config;
using Xunit;

namespace Program.Tests
{
    public class ProjectShellTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N"));

        public ProjectShellTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "update"));
        }

        public void Dispose()
        {
            ConfigManager.ServerAddress = null;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void UpdateCheckReadsTheUpdateDataAndDownloadsThePackageWithProgress()
        {
            // Large enough that its download outlasts the first progress report.
            byte[] package = new byte[16 << 20];
            new Random(7).NextBytes(package);
            File.WriteAllBytes(Path.Combine(_folder, "update", "package.7z"), package);
            File.WriteAllText(Path.Combine(_folder, "update", "update.json"),
                "{\"Version\": \"2.1.0\", \"DownloadUrl\": \"update/package.7z\", \"Coupons\": {\"jp\": \"JP20\"}}");
            using (FirmwareServer.FirmwareServer server = new FirmwareServer.FirmwareServer(_folder))
            {
                ConfigManager.ServerAddress = server.Url;
                ConfigManager manager = new ConfigManager();

                string url = manager.DownLoadURL();

                Assert.Equal(server.Url + "/update/package.7z", url);
                Assert.Equal("JP20", AutoUpdate.Instance.CouponDict["jp"]);
                Assert.True(AutoUpdate.Instance.HasNewVersion(new Version(2, 0, 9, 0), null));
                Assert.False(AutoUpdate.Instance.HasNewVersion(new Version(2, 1, 0, 0), null));

                // "Skip this version" saves it in the settings; the next start reads it back.
                string settings = Path.Combine(_folder, "Config.xml");
                new ConfigTool(settings).SetValueOfSecondNode(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.Update_SkipVersion, AutoUpdate.Instance.Version, true);
                string skipped = new ConfigTool(settings).GetValueOfSecondNode<string>(CRootKey.SystemConfig_CommonSetting, CSecondNodeKey.Update_SkipVersion);
                Assert.False(AutoUpdate.Instance.HasNewVersion(new Version(2, 0, 9, 0), skipped));

                List<double> progress = new List<double>();
                string target = Path.Combine(_folder, "downloaded.7z");
                Assert.True(manager.DownloadFile(url, target, (percent, size, speed, id) => progress.Add(percent)));
                Assert.True(package.AsSpan().SequenceEqual(File.ReadAllBytes(target)));
                Assert.NotEmpty(progress);
            }
        }

        [Fact]
        public void UpdateDataTheServerLacksGivesNoDownloadAddress()
        {
            using (FirmwareServer.FirmwareServer server = new FirmwareServer.FirmwareServer(_folder))
            {
                ConfigManager.ServerAddress = server.Url;

                Assert.Equal("", new ConfigManager().DownLoadURL());
            }
        }
    }
}
