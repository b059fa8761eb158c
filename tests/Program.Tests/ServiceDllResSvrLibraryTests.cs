using Service.DllResSvrLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Program.Tests
{
    public class ServiceDllResSvrLibraryTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("licence").FullName;
        private readonly LicenseServer.LicenseServer server = new LicenseServer.LicenseServer();
        private readonly List<VerifyResult> errors = new List<VerifyResult>();
        private readonly RegisterService service;

        public ServiceDllResSvrLibraryTests()
        {
            RegisterService.ServerAddress = server.Url;
            service = new RegisterService { StorePath = Path.Combine(folder, "register.json") };
            service.ErrorEvent += errors.Add;
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheServersRefusalActivatesAndBindsNothing()
        {
            service.UpdateUsedTimes("clean", 1);
            byte[] store = File.ReadAllBytes(service.StorePath);
            List<int> ids = new List<int> { 1, 2 };

            Assert.Empty(service.ActivateFeature("user@example.com", "ABCD-1234"));
            Assert.Empty(service.BindFeature("user@example.com", "ABCD-1234", ref ids));

            Assert.Equal(new[] { "POST /activate", "POST /bind" }, server.Requests);
            Assert.Equal(2, errors.Count);
            Assert.All(errors, e => Assert.False(string.IsNullOrEmpty(e.Result)));
            Assert.Equal(store, File.ReadAllBytes(service.StorePath));
            Assert.Empty(service.GetAllProduct());
            Assert.Empty(service.GetAllOrderInfo());
        }

        [Fact]
        public void AnEmptyEmailOrCodeIsRefusedBeforeAnythingIsSent()
        {
            List<int> ids = new List<int> { 1 };

            Assert.Empty(service.ActivateFeature("", "ABCD-1234"));
            Assert.Empty(service.BindFeature("user@example.com", " ", ref ids));

            Assert.Empty(server.Requests);
            Assert.Equal(2, errors.Count);
            Assert.All(errors, e => Assert.False(string.IsNullOrEmpty(e.Result)));
        }

        [Fact]
        public void FreeItemsCountDownAsTheyAreUsed()
        {
            string path = Path.Combine(folder, "limit.json");
            TimeLimitService limit = new TimeLimitService { StorePath = path };
            limit.SetUsedCount(LimitType.ContactNum, 20, false);
            limit.SetUsedCount(LimitType.CallLog, limit.DefaultLimitCount, true);

            TimeLimitService again = new TimeLimitService { StorePath = path };
            Assert.Equal(30, again.GetFreeCount(LimitType.ContactNum));
            Assert.Equal(0, again.GetFreeCount(LimitType.CallLog));
            Assert.Equal(50, again.GetFreeCount(LimitType.Backup));
        }
    }
}
