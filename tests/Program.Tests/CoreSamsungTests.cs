using Core.Samsung.Enums;
using Core.Samsung.Model;
using Core.Samsung.Service;
using Core.Tracing.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Program.Tests
{
    [Collection("Stand-in phones")]
    public class CoreSamsungTests : IDisposable
    {
        private const string Pda = "G960FXXU2CRLI";
        private const string PackageName = "SM-G960F_XEF_" + Pda + "_G960FOXM2CRLI_G960FXXU2CRLI.zip";
        private readonly FirmwareFixture _fixture = new FirmwareFixture();

        public CoreSamsungTests()
        {
            SamsungService.FirmwareHost = _fixture.Server.Url;
            FirmwareFixture.WriteSamsungPackage(Path.Combine(_fixture.Served, "samsung", PackageName), Pda, "boot.img", "system.img", "userdata.img");
            FirmwareFixture.WriteSamsungPackage(Path.Combine(_fixture.Served, "samsung", "SM-N975F_DBT_N975FXXS8HVC1_N975FOXM8HVC1_N975FXXS8HVC1.zip"), "N975FXXS8HVC1", "boot.img");
        }

        public void Dispose()
        {
            _fixture.Dispose();
        }

        private static RomInfo G960F()
        {
            return new RomInfo { Model = "SM-G960F", Region = "XEF", PDA = Pda, CSC = "G960FOXM2CRLI", ModemCP = "G960FXXU2CRLI" };
        }

        [Fact]
        public void CheckVersionAvailableResolvesAPdaFromTheCatalogue()
        {
            SamsungService service = new SamsungService();
            RomInfo version = new RomInfo { PDA = Pda };
            RomInfo webRom = new RomInfo();
            Assert.True(service.CheckVersionAvailable("XEF", ref version, ref webRom));
            Assert.Equal("SM-G960F", version.Model);
            Assert.Equal("G960FOXM2CRLI", version.CSC);
            Assert.True(version.CurrentRom);
        }

        [Fact]
        public void CheckVersionAvailableRaisesMatchErrorForAnUnknownPdaOrRegionAndSuggestsTheModelsFirmware()
        {
            SamsungService service = new SamsungService();
            List<RomGetError> errors = new List<RomGetError>();
            service.ErrorEvent += errors.Add;
            RomInfo wrongRegion = new RomInfo { PDA = Pda };
            RomInfo webRom = new RomInfo();
            Assert.False(service.CheckVersionAvailable("DBT", ref wrongRegion, ref webRom));
            RomInfo unknown = new RomInfo { PDA = "G960FXXU9ZZZZ" };
            webRom = new RomInfo();
            Assert.False(service.CheckVersionAvailable(null, ref unknown, ref webRom));
            Assert.Equal(new[] { RomGetError.matchError, RomGetError.matchError }, errors);
            Assert.Equal(Pda, webRom.PDA);
            Assert.Equal("G960FXXU9ZZZZ", unknown.PDA);
        }

        [Fact]
        public void StartDownloadFetchesThePackageWithProgressAndReusesItLater()
        {
            string romDir = Path.Combine(_fixture.Root, "roms");
            SamsungService service = new SamsungService();
            List<long[]> progress = new List<long[]>();
            service.ProgressEvent += (step, done, total) => progress.Add(new[] { (long)step, done, total });
            string path = service.StartDownload(EventCategory.FixOS, G960F(), romDir);
            Assert.NotNull(path);
            Assert.Equal(File.ReadAllBytes(Path.Combine(_fixture.Served, "samsung", PackageName)), File.ReadAllBytes(path));
            long size = new FileInfo(path).Length;
            Assert.All(progress, p => Assert.Equal(new[] { (long)PrepareRomStep.download, size }, new[] { p[0], p[2] }));
            Assert.True(progress.Last()[1] >= size);
            Assert.Equal(path, service.GetRomPath(Path.GetDirectoryName(path), G960F()));

            File.Delete(Path.Combine(_fixture.Served, "samsung", PackageName));
            int requests = _fixture.Server.Requests.Count;
            Assert.Equal(path, new SamsungService().StartDownload(EventCategory.FixOS, G960F(), romDir));
            Assert.Equal(requests, _fixture.Server.Requests.Count);
        }

        [Fact]
        public void StartDownloadRetriesABrokenPackageThreeTimesThenGivesUp()
        {
            string served = Path.Combine(_fixture.Served, "samsung", PackageName);
            byte[] data = File.ReadAllBytes(served);
            data[60] ^= 0xFF;
            File.WriteAllBytes(served, data);
            string romDir = Path.Combine(_fixture.Root, "roms");
            Assert.Null(new SamsungService().StartDownload(EventCategory.FixOS, G960F(), romDir));
            Assert.Equal(3, _fixture.Server.Requests.Count(r => r == "GET /samsung/" + PackageName));
            Assert.Empty(Directory.GetFiles(romDir, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void StopDuringTheDownloadReturnsNoPackage()
        {
            SamsungService service = new SamsungService();
            service.ProgressEvent += (step, done, total) => service.Stop();
            Assert.Null(service.StartDownload(EventCategory.FixOS, G960F(), Path.Combine(_fixture.Root, "roms")));
            SamsungRomDownload download = new SamsungRomDownload();
            download.progressEvent += (done, total) => download.StopDownload();
            Assert.False(download.DownloadFile(_fixture.Server.Url + "/samsung/" + PackageName, Path.Combine(_fixture.Root, "part.zip")));
        }

        private string ExtractedPackage(FlashService service, params string[] apImages)
        {
            string zip = Path.Combine(_fixture.Root, "package.zip");
            FirmwareFixture.WriteSamsungPackage(zip, Pda, apImages);
            service.Init();
            return service.ExtractRom(zip);
        }

        [Fact]
        public void RepairFlashDropsUserdataRepacksApAndFlashesIt()
        {
            _fixture.Phone("R58M", "download");
            FlashService service = new FlashService();
            List<Tuple<FlashStep, double, double>> progress = new List<Tuple<FlashStep, double, double>>();
            List<bool> completed = new List<bool>();
            service.ProgressEvent += (step, total, value) =>
            {
                lock (progress)
                {
                    progress.Add(Tuple.Create(step, total, value));
                }
            };
            service.CompleteEvent += completed.Add;
            string extracted = ExtractedPackage(service, "boot.img", "system.img", "userdata.img");
            Assert.True(File.Exists(Path.Combine(extracted, "AP_" + Pda + ".tar.md5")));
            service.StartFlash(extracted, true);
            Assert.Equal(new[] { true }, completed);
            Assert.Equal(new[] { "a boot.img", "a system.img" }, _fixture.Read("R58M", "flashed").Split('\n').OrderBy(l => l));
            Assert.Equal("device", _fixture.Read("R58M", "state"));
            Assert.False(Directory.Exists(extracted));
            foreach (FlashStep step in new[] { FlashStep.Extract, FlashStep.ExtractAP, FlashStep.BaleAP, FlashStep.FlashRom })
            {
                Assert.Equal(100, progress.Last(p => p.Item1 == step).Item3);
            }
            Assert.All(progress.Where(p => p.Item3 > 0), p => Assert.Equal(100, p.Item2));
        }

        [Fact]
        public void RepairFlashWithoutUserdataOrWithAFailedApExtractionOrAfterStopFlashesNothing()
        {
            _fixture.Phone("R58M", "download");
            FlashService service = new FlashService();
            List<bool> completed = new List<bool>();
            service.CompleteEvent += completed.Add;
            service.StartFlash(ExtractedPackage(service, "boot.img"), true);
            // A file where the AP folder goes makes the AP extraction throw.
            string blocked = ExtractedPackage(service, "boot.img", "userdata.img");
            File.WriteAllText(Path.Combine(blocked, "AP"), "");
            Assert.True(Task.Run(() => service.StartFlash(blocked, true)).Wait(TimeSpan.FromSeconds(30)));
            string extracted = ExtractedPackage(service, "boot.img", "userdata.img");
            service.Stop();
            service.StartFlash(extracted, true);
            Assert.Equal(new[] { false, false, false }, completed);
            Assert.Null(_fixture.Read("R58M", "flashed"));
        }

        [Fact]
        public void FullFlashGivesEachTarItsSlotAndFailsWithNoPhoneInDownloadMode()
        {
            _fixture.Phone("R58M", "device");
            FlashService service = new FlashService();
            List<bool> completed = new List<bool>();
            service.CompleteEvent += completed.Add;
            service.StartFlash(ExtractedPackage(service, "boot.img"), false);
            _fixture.Phone("R58M", "download");
            service.StartFlash(ExtractedPackage(service, "boot.img"), false);
            Assert.Equal(new[] { false, true }, completed);
            Assert.Equal(new[] { "a boot.img", "b sboot.bin", "c modem.bin", "s cache.img" }, _fixture.Read("R58M", "flashed").Split('\n').OrderBy(l => l));
        }
    }
}
