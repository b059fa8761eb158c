using calriVio.HttpLib;
using Service.Android.Fix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace Program.Tests
{
    [Collection("Stand-in phones")]
    public class ServiceAndroidFixTests : IDisposable
    {
        private const string Version = "V12.0.3.0.QFAMIXM";
        private const string Firmware = "miui_CEPHEUSGlobal_V12.0.3.0.QFAMIXM_7a2ea5a5d1_10.0.zip";
        private readonly FirmwareFixture _fixture = new FirmwareFixture();
        private readonly byte[] _firmware = new byte[4 << 20];

        public ServiceAndroidFixTests()
        {
            new Random(1).NextBytes(_firmware);
            NetClient.ServerAddress = _fixture.Server.Url;
            FixM.MirrorUrls = new[] { _fixture.Server.Url + "/miui/" };
            Serve("miui", Version, Firmware, _firmware);
            Phone("SN1", "sideload", "10");
        }

        public void Dispose()
        {
            _fixture.Dispose();
        }

        private void Serve(string mirror, string version, string name, byte[] data)
        {
            Directory.CreateDirectory(Path.Combine(_fixture.Served, mirror, version));
            File.WriteAllBytes(Path.Combine(_fixture.Served, mirror, version, name), data);
        }

        private void Phone(string serial, string state, string release)
        {
            string dir = _fixture.Phone(serial, state);
            File.WriteAllText(Path.Combine(dir, "info"), "b:F\nc:" + release + "\nd:cepheus\nl:en_US\nr:GL\nsn:" + serial + "\nv:MIUI-V12.0.2.0\n");
        }

        private FixM Connected()
        {
            FixM fixM = FixM.NewInstance;
            Assert.True(fixM.CheckFlashModeDevice(out bool onlyOneDevice));
            Assert.True(onlyOneDevice);
            return fixM;
        }

        private string RomDir => Path.Combine(_fixture.Root, "roms");

        [Fact]
        public void DownloadFirwareFetchesTheFirmwareTheServerNamesForThePhone()
        {
            FixM fixM = Connected();
            List<double> progress = new List<double>();
            int completed = 0;
            fixM.EventDownloadProgress += (percent, size) => progress.Add(percent);
            Assert.True(fixM.DownloadFirware(RomDir, () => completed++));
            Assert.Equal(_firmware, File.ReadAllBytes(fixM.CurrentFirmwarePath));
            Assert.Equal(_fixture.Server.Url + "/miui/" + Version + "/" + Firmware, fixM.CurrentDownloadUrl);
            Assert.Equal(1, completed);
            Assert.NotEmpty(progress);
        }

        [Fact]
        public void FixSideloadsTheFirmwareWithTheServersTokenAndRebootsThePhoneAndFailsOnceItLeftSideload()
        {
            FixM fixM = Connected();
            Assert.True(fixM.DownloadFirware(RomDir, null));
            List<double> progress = new List<double>();
            fixM.EventFixProgress += progress.Add;
            Assert.True(fixM.Fix());
            Assert.Equal(Convert.ToHexString(MD5.HashData(_firmware)).ToLowerInvariant(), _fixture.Read("SN1", "installed"));
            Assert.Equal(100, progress.Last());
            for (int i = 0; i < 50 && _fixture.Read("SN1", "state") != "device"; i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.Equal("device", _fixture.Read("SN1", "state"));
            Assert.False(fixM.Fix());
        }

        [Fact]
        public void APhoneOnAnOlderFirmwareGetsTheLatestDownloadedCheckedAndSideloaded()
        {
            Serve("miui", "V12.0.2.0.QFAMIXM", "miui_CEPHEUSGlobal_V12.0.2.0.QFAMIXM_1b2ea5a5d1_10.0.zip", new byte[4096]);
            FixM fixM = Connected();
            Assert.True(fixM.DownloadFirware(RomDir, null));
            Assert.Equal(_firmware, File.ReadAllBytes(fixM.CurrentFirmwarePath));
            Assert.True(fixM.UpdateLocalFirmwarePath(fixM.CurrentFirmwarePath));
            byte[] newer = new byte[8192];
            new Random(2).NextBytes(newer);
            Serve("miui", "V12.0.4.0.QFAMIXM", "miui_CEPHEUSGlobal_V12.0.4.0.QFAMIXM_2c2ea5a5d1_10.0.zip", newer);
            Assert.True(fixM.DownloadFirware(RomDir, null));
            Assert.True(fixM.Fix());
            Assert.Equal(Convert.ToHexString(MD5.HashData(newer)).ToLowerInvariant(), _fixture.Read("SN1", "installed"));
        }

        [Fact]
        public void UpdateLocalFirmwarePathAcceptsOnlyTheServedFirmware()
        {
            FixM fixM = FixM.NewInstance;
            string picked = Path.Combine(_fixture.Root, "picked.zip");
            File.WriteAllBytes(picked, _firmware);
            Assert.False(fixM.UpdateLocalFirmwarePath(picked));
            Assert.True(fixM.CheckFlashModeDevice(out _));
            Assert.True(fixM.DownloadFirware(RomDir, null));
            string other = Path.Combine(_fixture.Root, "other.zip");
            File.WriteAllBytes(other, new byte[] { 1, 2, 3 });
            Assert.False(fixM.UpdateLocalFirmwarePath(other));
            Assert.True(fixM.UpdateLocalFirmwarePath(picked));
            Assert.Equal(picked, fixM.CurrentFirmwarePath);
        }

        [Fact]
        public void CheckFlashModeDeviceNeedsExactlyOnePhoneInSideload()
        {
            _fixture.Phone("SN1", "device");
            Assert.False(FixM.NewInstance.CheckFlashModeDevice(out bool onlyOneDevice));
            Assert.True(onlyOneDevice);
            Phone("SN1", "sideload", "10");
            Phone("SN2", "sideload", "10");
            Assert.False(FixM.NewInstance.CheckFlashModeDevice(out onlyOneDevice));
            Assert.False(onlyOneDevice);
        }

        [Fact]
        public void DownloadFirwareSkipsAMirrorWithoutTheFile()
        {
            FixM.MirrorUrls = new[] { _fixture.Server.Url + "/none/", _fixture.Server.Url + "/miui/" };
            FixM fixM = Connected();
            Assert.True(fixM.DownloadFirware(RomDir, null));
            Assert.StartsWith(_fixture.Server.Url + "/miui/", fixM.CurrentDownloadUrl);
        }

        [Fact]
        public void DownloadFirwareRejectsAFileWithAnotherMd5()
        {
            Serve("bad", Version, Firmware, new byte[4096]);
            FixM.MirrorUrls = new[] { _fixture.Server.Url + "/bad/" };
            Assert.False(Connected().DownloadFirware(RomDir, null));
        }

        [Fact]
        public void DownloadFirwareFallsBackToZoneOneFromThePhonesOwnRelease()
        {
            File.Delete(Path.Combine(_fixture.Served, "miui", Version, Firmware));
            Serve("miui", "V12.0.3.0.QFACNXM", "miui_CEPHEUS_V12.0.3.0.QFACNXM_5e2ea5a5d1_10.0.zip", _firmware);
            FixM fixM = Connected();
            Assert.True(fixM.DownloadFirware(RomDir, null));
            Assert.EndsWith("/V12.0.3.0.QFACNXM/miui_CEPHEUS_V12.0.3.0.QFACNXM_5e2ea5a5d1_10.0.zip", fixM.CurrentDownloadUrl);
            File.Delete(Path.Combine(_fixture.Served, "miui", "V12.0.3.0.QFACNXM", "miui_CEPHEUS_V12.0.3.0.QFACNXM_5e2ea5a5d1_10.0.zip"));
            Assert.Null(Connected().DownloadFirware(RomDir, null));
        }

        [Fact]
        public void StopDownloadEndsTheDownloadWithoutAFile()
        {
            FixM fixM = Connected();
            fixM.EventDownloadProgress += (percent, size) => fixM.StopDownload();
            Assert.False(fixM.DownloadFirware(RomDir, null));
            Assert.False(File.Exists(fixM.CurrentFirmwarePath));
        }
    }
}
