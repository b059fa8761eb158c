using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Core.AndroidConnect.New;
using Core.AndroidSupport.AdbTool;

using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.AndroidData.Model;

using Service.Android;
using Service.Android.Connection;
using Service.Android.Rom.Model;

using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The phones are stand-ins behind stubs/adb/adb.exe, put beside the program.
    /// </summary>
    [Collection("Stand-in phones")]
    public class ServiceAndroidConnectionTests
    {
        private static readonly Lazy<bool> Monitor = new Lazy<bool>(() =>
        {
            AndroidConnect.Instance.MonitorConnection();
            return true;
        });

        private static readonly string[] Samsung =
        {
            "ro.product.brand=samsung", "ro.product.model=SM-G973F", "ro.build.PDA=G973FXXU9FUCD",
            "ril.official_cscver=G973FOXM9FUCD", "gsm.version.baseband=G973FXXU9FUCB,G973FXXU9FUCB",
            "ro.csc.sales_code=DBT", "gsm.sim.state=ABSENT,READY",
        };

        private static T WaitFor<T>(Func<T> value) where T : class
        {
            for (int i = 0; i < 150 && value() == null; i++)
            {
                Thread.Sleep(100);
            }
            return value();
        }

        [Fact]
        public void MonitorConnectionRaisesConnectingConnectedAndDisconnected()
        {
            List<string> seen = new List<string>();
            AdbDevice connected = null, disconnected = null;
            Func<AdbDevice, bool> onConnecting = d => { lock (seen) { seen.Add("connecting " + d.SerialNumber + " " + (d.DeviceInfo == null)); } return true; };
            Action<AdbDevice> onConnected = d => { if (d.SerialNumber == "R58M10MON") { lock (seen) { seen.Add("connected " + d.SerialNumber); } connected = d; } };
            Action<AdbDevice> onDisconnected = d => { if (d.SerialNumber == "R58M10MON") { disconnected = d; } };
            using (AdbPhones phones = new AdbPhones())
            {
                AndroidConnect.Instance.DeviceConnectingEvent += onConnecting;
                AndroidConnect.Instance.DeviceConnectedEvent += onConnected;
                AndroidConnect.Instance.DeviceDisconnectedEvent += onDisconnected;
                try
                {
                    Assert.True(Monitor.Value);
                    phones.Add("R58M10MON", "device", Samsung);
                    Assert.NotNull(WaitFor(() => connected));
                    Assert.Equal("samsung", connected.Brand);
                    Assert.Equal("SM-G973F", connected.DeviceInfo.model);
                    Assert.Equal("SM-G973F", connected.DeviceInfo.deviceName);
                    Assert.Equal(DeviceStatus.Driver, connected.Status);
                    lock (seen)
                    {
                        Assert.Equal(new[] { "connecting R58M10MON True", "connected R58M10MON" }, seen.FindAll(s => s.Contains("R58M10MON")));
                    }
                    phones.Remove("R58M10MON");
                    Assert.Same(connected, WaitFor(() => disconnected));
                    Assert.Null(AndroidConnect.Instance.GetDeviceBySerialNumber("R58M10MON"));
                }
                finally
                {
                    AndroidConnect.Instance.DeviceConnectingEvent -= onConnecting;
                    AndroidConnect.Instance.DeviceConnectedEvent -= onConnected;
                    AndroidConnect.Instance.DeviceDisconnectedEvent -= onDisconnected;
                }
            }
        }

        [Fact]
        public void PhoneRebootedToRecoveryIsDisconnected()
        {
            AdbDevice connected = null, disconnected = null;
            Action<AdbDevice> onConnected = d => { if (d.SerialNumber == "R58M10REC") { connected = d; } };
            Action<AdbDevice> onDisconnected = d => { if (d.SerialNumber == "R58M10REC") { disconnected = d; } };
            using (AdbPhones phones = new AdbPhones())
            {
                AndroidConnect.Instance.DeviceConnectedEvent += onConnected;
                AndroidConnect.Instance.DeviceDisconnectedEvent += onDisconnected;
                try
                {
                    Assert.True(Monitor.Value);
                    phones.Add("R58M10REC", "device", Samsung);
                    Assert.NotNull(WaitFor(() => connected));
                    phones.Write("R58M10REC", "state", "recovery");
                    Assert.Same(connected, WaitFor(() => disconnected));
                    Assert.False(AndroidConnect.Instance.IsHasDevice);
                    Assert.Null(AndroidConnect.Instance.GetDeviceBySerialNumber("R58M10REC"));
                }
                finally
                {
                    AndroidConnect.Instance.DeviceConnectedEvent -= onConnected;
                    AndroidConnect.Instance.DeviceDisconnectedEvent -= onDisconnected;
                }
            }
        }

        [Fact]
        public void RefreshStorageUpdatesTheListedPhone()
        {
            using (AdbPhones phones = new AdbPhones())
            {
                phones.Add("R58M10REF", "device", "ro.product.brand=google", "ro.product.model=Pixel 7", "persist.sys.device_name=Anna's Pixel");
                AndroidConnect.Instance.GetFirstConnectDevice();
                phones.Write("R58M10REF", "props", "ro.product.brand=google\nro.product.model=Pixel 7\npersist.sys.device_name=Ben's Pixel");
                AndroidConnect.Instance.RefreshStorage("R58M10REF");
                Assert.Equal("Ben's Pixel", AndroidConnect.Instance.GetDeviceName);
            }
        }

        [Fact]
        public void RescanWaitsForAReaderOfTheDeviceList()
        {
            using (AdbPhones phones = new AdbPhones())
            {
                phones.Add("R58M10LCK", "device", Samsung);
                AndroidConnect.Instance.GetFirstConnectDevice();
                Thread rescan = new Thread(AndroidConnect.Instance.GetFirstConnectDevice);
                lock (DeviceConnection._adbDevices)
                {
                    rescan.Start();
                    Thread.Sleep(500);
                    Assert.True(DeviceConnection._adbDevices.ContainsKey("R58M10LCK"));
                }
                rescan.Join();
                Assert.Equal("R58M10LCK", AndroidConnect.Instance.GetDeviceId);
            }
        }

        [Fact]
        public void EnterDownloadModelRebootsThePhoneToDownloadMode()
        {
            using (AdbPhones phones = new AdbPhones())
            {
                // The program starts "cmd", which the stand-in is found as.
                File.Copy(Path.Combine(AppContext.BaseDirectory, "stubs", "cmd.exe"), Path.Combine(AppContext.BaseDirectory, "cmd"), true);
                phones.Add("R58M10DL", "device", Samsung);
                AndroidConnect.Instance.EnterDownloadModel();
                Assert.Equal("download", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "phones", "R58M10DL", "state")).Trim());
            }
        }

        [Fact]
        public void UnauthorizedPhoneIsListedButNotConnected()
        {
            List<ConnectMessageType> messages = new List<ConnectMessageType>();
            Action<ConnectMessageType, AdbDevice> onMessage = (m, d) => { if (d.SerialNumber == "R58M10AUTH") { lock (messages) { messages.Add(m); } } };
            using (AdbPhones phones = new AdbPhones())
            {
                Assert.True(Monitor.Value);
                AndroidConnect.Instance.DeviceConnectingMessageEvent += onMessage;
                try
                {
                    phones.Add("R58M10AUTH", "unauthorized", Samsung);
                    AndroidConnect.Instance.GetFirstConnectDevice();
                    Assert.False(AndroidConnect.Instance.IsHasDevice);
                    Assert.Equal("R58M10AUTH", AndroidConnect.Instance.GetDeviceId);
                    Assert.Null(AndroidConnect.Instance.GetDeviceName);
                    Assert.Equal(DeviceStatus.Unauthorized, AndroidConnect.Instance.GetDevice.Status);
                    Assert.False(AndroidConnect.Instance.IsHasSamsungDevice);
                    // The user allows USB debugging.
                    phones.Write("R58M10AUTH", "state", "device");
                    AndroidConnect.Instance.GetFirstConnectDevice();
                    Assert.True(AndroidConnect.Instance.IsHasSamsungDevice);
                    lock (messages)
                    {
                        Assert.Equal(ConnectMessageType.Unauthorized, messages[0]);
                        Assert.Contains(ConnectMessageType.ReadDeviceInfo, messages);
                    }
                }
                finally
                {
                    AndroidConnect.Instance.DeviceConnectingMessageEvent -= onMessage;
                }
            }
        }

        [Fact]
        public void RefusedAndUnreadablePhonesStayOutUntilTheyReconnect()
        {
            List<ConnectErrorModel> errors = new List<ConnectErrorModel>();
            Func<AdbDevice, bool> onConnecting = d => d.SerialNumber != "R58M10VETO";
            Func<ConnectErrorModel, bool> onFailed = e => { lock (errors) { errors.Add(e); } return false; };
            using (AdbPhones phones = new AdbPhones())
            {
                Assert.True(Monitor.Value);
                AndroidConnect.Instance.DeviceConnectingEvent += onConnecting;
                AndroidConnect.Instance.DeviceConnectFailedEvent += onFailed;
                try
                {
                    phones.Add("R58M10VETO", "device", Samsung);
                    phones.Add("R58M10MUTE", "device");
                    AndroidConnect.Instance.GetFirstConnectDevice();
                    Assert.Empty(AndroidConnect.Instance.GetAllDevices());
                    lock (errors)
                    {
                        Assert.Equal("R58M10MUTE", Assert.Single(errors).SerialNumber);
                    }
                    // Its properties can now be read, but it is tried again only after it reconnects.
                    phones.Write("R58M10MUTE", "props", string.Join("\n", Samsung));
                    AndroidConnect.Instance.GetFirstConnectDevice();
                    Assert.Empty(AndroidConnect.Instance.GetAllDevices());
                    phones.Remove("R58M10MUTE");
                    AndroidConnect.Instance.GetFirstConnectDevice();
                    phones.Add("R58M10MUTE", "device", Samsung);
                    AndroidConnect.Instance.GetFirstConnectDevice();
                    Assert.Equal("R58M10MUTE", Assert.Single(AndroidConnect.Instance.GetAllDevices()).SerialNumber);
                }
                finally
                {
                    AndroidConnect.Instance.DeviceConnectingEvent -= onConnecting;
                    AndroidConnect.Instance.DeviceConnectFailedEvent -= onFailed;
                }
            }
        }

        [Fact]
        public void SamsungPhoneIsFoundAndItsFirmwareRead()
        {
            int asked = 0;
            Func<AdbDevice, bool> onSecureFolder = null;
            using (AdbPhones phones = new AdbPhones())
            {
                Assert.True(Monitor.Value);
                phones.Add("R58M10SAM", "device", Samsung);
                phones.Add("XIAOMI10", "device", "ro.product.brand=Xiaomi", "ro.product.model=M2101K6G");
                // The user closes the secure folder when asked.
                phones.Write("R58M10SAM", "users", "150:Secure Folder");
                onSecureFolder = d => { asked++; phones.Write(d.SerialNumber, "users", ""); return true; };
                AndroidConnect.Instance.CloseSecureFolderEvent += onSecureFolder;
                try
                {
                    AndroidConnect.Instance.ChangeCheckSamsungDriverStatus(true);
                    Assert.True(DeviceConnection.Instance.CheckSamsungDriver);
                    Assert.True(AndroidConnect.Instance.IsHasSamsungDevice);
                    AdbDevice device = AndroidConnect.Instance.GetSamsungDevice;
                    Assert.Equal("R58M10SAM", device.SerialNumber);
                    Assert.Equal(1, asked);

                    SamRomModel rom = new GetRomInfo(device.SerialNumber).GetSamsungRomModel();
                    Assert.Equal("G973FXXU9FUCD", rom.PDAVersion);
                    Assert.Equal("G973FOXM9FUCD", rom.CSCVersion);
                    Assert.Equal("G973FXXU9FUCB", rom.MODEMVersion);
                    Assert.Equal("DBT", rom.Region);
                    Assert.Equal("SM-G973F", rom.Model);
                    Assert.Equal("", new GetRomInfo("XIAOMI10").GetSamsungRomModel().PDAVersion);

                    Assert.True(AdbHelper.IsHasSimcard("R58M10SAM"));
                    phones.Write("R58M10SAM", "props", string.Join("\n", Samsung).Replace("ABSENT,READY", "ABSENT,NOT_READY"));
                    Assert.False(AdbHelper.IsHasSimcard("R58M10SAM"));
                }
                finally
                {
                    AndroidConnect.Instance.CloseSecureFolderEvent -= onSecureFolder;
                    AndroidConnect.Instance.ChangeCheckSamsungDriverStatus(false);
                }
            }
        }
    }
}
