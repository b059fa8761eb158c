/*
 * Wraps the DeviceConnection singleton for callers. AndroidConnect is itself a lazily created
 * singleton that answers questions about attached phones by reading DeviceConnection's shared
 * adb-device and USB-device dictionaries, taking a lock on each dictionary as it reads. It also
 * re-raises DeviceConnection's events as its own. MonitorConnection is the entry point: it wires
 * the forwarding handlers and then starts DeviceConnection's monitor, and the forwarders drop any
 * event raised while no one is subscribed here. Device queries mostly read the first dictionary
 * entry, or the first entry whose brand matches a fixed name in upper case. EnterDownloadModel
 * runs the bundled adb.exe to reboot a phone into download mode and then confirms the result
 * through IsFlashMode.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.AndroidData.Model;

using Core.AndroidConnect.New;
using Core.AndroidConnect.New.Enums;

using Utilities.ThreadInvoke;

namespace Service.Android.Connection
{
    public class AndroidConnect
    {
        #region 变量

        /// <summary>
        /// Backing field for Instance. It stays null until the first Instance read creates the only
        /// object.
        /// </summary>
        private static AndroidConnect _androidConnect;

        #endregion

        #region 事件代理
        /// <summary>
        /// 监测错误事件
        /// </summary>
        public event Func<MonitorErrorType, bool> MonitorErrorEvent;

        /// <summary>
        /// 正在链接事件
        /// </summary>
        public event Func<AdbDevice, bool> DeviceConnectingEvent;

        /// <summary>
        /// 正在链接消息事件
        /// </summary>
        public event Action<ConnectMessageType, AdbDevice> DeviceConnectingMessageEvent;

        /// <summary>
        /// 链接成功事件
        /// </summary>
        public event Action<AdbDevice> DeviceConnectedEvent;

        /// <summary>
        /// 链接失败
        /// </summary>
        public event Func<ConnectErrorModel, bool> DeviceConnectFailedEvent;

        /// <summary>
        /// 消息事件
        /// </summary>
        public event Action<AdWifiConnStatusCode> DeviceMessageEvent;

        /// <summary>
        /// adb链接断开事件
        /// </summary>
        public event Action<AdbDevice> DeviceDisconnectedEvent;

        /// <summary>
        /// usb链接断开事件
        /// </summary>
        public event Action<UsbDevice> UsbDeviceDisconnectedEvent;

        /// <summary>
        /// usb链接成功事件
        /// </summary>
        public event Action<UsbDevice> USBDeviceConnectingEvent;

        /// <summary>
        /// sam 或者 oppo手机需要前置关闭安全文件夹
        /// </summary>
        public event Func<AdbDevice, bool> CloseSecureFolderEvent;
        #endregion
        /// <summary>
        /// 获取是否含有设备，通过adb连接
        /// </summary>
        public bool IsHasDevice
        {
            // Checks only the first entry the dictionary enumerates, not every device. With two
            // devices where the first has no DeviceInfo yet and the second has one, this still
            // returns false.
            get
            {
                // Locks the dictionary object itself. This excludes only other code that locks the
                // same object, as every reader in this class does.
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        var info = DeviceConnection._adbDevices.First();
                        return info.Value.DeviceInfo != null;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取连接的第一台设备
        /// </summary>
        public void GetFirstConnectDevice()
        {
            // Clears the cached adb devices before asking for a fresh scan, so getters return null
            // or false until the scan repopulates them. The clear takes the lock the readers use.
            lock (DeviceConnection._adbDevices)
            {
                DeviceConnection._adbDevices.Clear();
            }
            // The new scan is requested outside the lock, so the lock is not held while
            // DeviceConnection does its work.
            DeviceConnection.Instance.GetFirstConnectDevice();
        }

        /// <summary>
        /// 获取设备号接口
        /// </summary>
        public string GetDeviceId
        {
            get
            {
                // Each first-device getter takes the lock on its own. Reading GetDeviceId and then
                // GetDeviceIpAndPort can describe two different devices if the dictionary changes
                // between the reads; read GetDevice once and use its properties for a consistent
                // view.
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Count > 0)
                    {
                        // Count is already above zero here, so FirstOrDefault never yields the
                        // default pair and info.Value is the stored device.
                        var info = DeviceConnection._adbDevices.FirstOrDefault();
                        return info.Value.SerialNumber;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取第一台设备的AdbDevice
        /// </summary>
        public AdbDevice GetDevice
        {
            get
            {
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        var info = DeviceConnection._adbDevices.FirstOrDefault();
                        return info.Value;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取设备的IP和端口
        /// </summary>
        public string GetDeviceIpAndPort
        {
            get
            {
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        var info = DeviceConnection._adbDevices.FirstOrDefault();
                        // Returns only the IP property of the first device; nothing here appends a
                        // port.
                        return info.Value.IP;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 是否下载状态
        /// </summary>
        /// <returns></returns>
        public bool IsFlashMode()
        {
            // Passes straight through to DeviceConnection. EnterDownloadModel uses the same check
            // to confirm that its reboot worked.
            return DeviceConnection.Instance.IsFlashMode();
        }

        /// <summary>
        /// Turning the check on first clears the cached adb devices and requests a new scan, then
        /// sets CheckSamsungDriver. Turning it off only clears the flag and leaves the current
        /// device list in place.
        /// </summary>
        public void ChangeCheckSamsungDriverStatus(bool isCheck)
        {
            if (isCheck)
            {
                GetFirstConnectDevice();
            }
            DeviceConnection.Instance.CheckSamsungDriver = isCheck;
        }

        /// <summary>
        /// 获取硬件设备
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public AdbDevice Devices(string number)
        {
            // Locked like the getters. It throws if any stored device has a null SerialNumber,
            // and it matches case-insensitively using the current culture.
            lock (DeviceConnection._adbDevices)
            {
                return DeviceConnection._adbDevices.Values.FirstOrDefault(p => p.SerialNumber.Equals(number, StringComparison.CurrentCultureIgnoreCase));
            }
        }

        /// <summary>
        /// Returns a snapshot copy, so later connects and disconnects do not change the returned
        /// collection. The copy is taken under the dictionary's lock.
        /// </summary>
        public ObservableCollection<AdbDevice> GetAllDevices()
        {
            ObservableCollection<AdbDevice> devices = new ObservableCollection<AdbDevice>();
            lock (DeviceConnection._adbDevices)
            {
                foreach (AdbDevice device in DeviceConnection._adbDevices.Values)
                {
                    devices.Add(device);
                }
            }
            return devices;
        }

        /// <summary>
        /// 获取设备名
        /// </summary>
        public string GetDeviceName
        {
            get
            {
                lock(DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        // The null-conditional on DeviceInfo returns null, instead of throwing,
                        // for a device that is listed but whose info has not been filled in yet.
                        return DeviceConnection._adbDevices.FirstOrDefault().Value.DeviceInfo?.deviceName;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取是否连接USB设备
        /// </summary>
        public bool IsHasUsbDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    // True when any USB entry has a non-null Brand. An empty Brand counts here but
                    // not in GetUSBDeviceBrand, so a lone device with an empty Brand gives true
                    // here and null there.
                    return DeviceConnection._usbDevice.Any() && DeviceConnection._usbDevice.Where(i => i.Value.Brand != null).Any();
                }
            }
        }

        /// <summary>
        /// 获取当前的usb设备品牌
        /// </summary>
        public string GetUSBDeviceBrand
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // Skips entries with a null or empty Brand, so the result is the brand of
                        // the first branded device, not necessarily of the first USB device.
                        var brandedDevices = DeviceConnection._usbDevice.Where(i => !string.IsNullOrEmpty(i.Value.Brand)).ToList();
                        if (brandedDevices.Count() > 0)
                        {
                            var first = brandedDevices.First();
                            return first.Value.Brand;
                        }
                        return null;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取是否连接三星设备
        /// </summary>
        public bool IsHasSamsungDevice
        {
            get
            {
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        // Matches only brands that upper-case to exactly SAMSUNG, so "Samsung" and
                        // "samsung" count but a longer brand string containing it does not. The
                        // adb device must also already have DeviceInfo.
                        if (DeviceConnection._adbDevices.Where(i => string.IsNullOrEmpty(i.Value.Brand) == false && i.Value.Brand.ToUpper() == "SAMSUNG" && i.Value.DeviceInfo != null).ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取三星设备
        /// </summary>
        public AdbDevice GetSamsungDevice
        {
            get
            {
                lock (DeviceConnection._adbDevices)
                {
                    if (DeviceConnection._adbDevices.Any())
                    {
                        // Uses the same filter as IsHasSamsungDevice, so when that property is
                        // true this returns a device, unless the dictionary changes between the
                        // two locked reads.
                        var list = DeviceConnection._adbDevices.Where(i => string.IsNullOrEmpty(i.Value.Brand) == false && i.Value.Brand.ToUpper() == "SAMSUNG" && i.Value.DeviceInfo != null).ToList();
                        if (list.Count() > 0)
                        {
                            var val = list.First();
                            return val.Value;
                        }
                        return null;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Unlike GetSamsungDevice, this searches the USB dictionary and needs no DeviceInfo, only
        /// a Brand that upper-cases to SAMSUNG.
        /// </summary>
        public UsbDevice GetSamsungUsbDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        var list = DeviceConnection._usbDevice.Where(i => !string.IsNullOrEmpty(i.Value.Brand) && i.Value.Brand.ToUpper() == "SAMSUNG").ToList();
                        if (list.Count() > 0)
                        {
                            var val = list.First();
                            return val.Value;
                        }
                        return null;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取联想和摩托机型
        /// </summary>
        public UsbDevice GetLenovoOrMotoUsbDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // Either brand qualifies. With a Lenovo and a Motorola both attached, the
                        // one the dictionary enumerates first is returned.
                        var list = DeviceConnection._usbDevice.Where(i => !string.IsNullOrEmpty(i.Value.Brand) && (i.Value.Brand.ToUpper() == "LENOVO" || i.Value.Brand.ToUpper() =="MOTOROLA")).ToList();
                        if (list.Count() > 0)
                        {
                            var val = list.First();
                            return val.Value;
                        }
                        return null;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// 有连接usb设备，并且没有连接三星设备
        /// </summary>
        public bool IsHasNotSamsungDevice
        {
            get
            {
                // IsHasUsbSamsungDevice locks the same dictionary again on this thread. C# Monitor
                // locks are reentrant, so this nesting does not block.
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // True if any branded USB device is not Samsung and no Samsung device is
                        // attached at the same time. Entries with no brand are ignored.
                        if (DeviceConnection._usbDevice.Where(i => string.IsNullOrEmpty(i.Value.Brand) == false && i.Value.Brand.ToUpper() != "SAMSUNG").ToList().Count() > 0 && !IsHasUsbSamsungDevice)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// 有連接usb設備，並且連接的設備為Samsung
        /// </summary>
        public bool IsHasUsbSamsungDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // Exact upper-case match, as in the adb Samsung check, but USB entries
                        // need no DeviceInfo.
                        if (DeviceConnection._usbDevice.Where(i => string.IsNullOrEmpty(i.Value.Brand) == false && i.Value.Brand.ToUpper() == "SAMSUNG").ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// 有連接usb設備，並且連接的設備為xiaomi
        /// </summary>
        public bool IsHasUsbXiaomiDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // Follows the Samsung pattern with XIAOMI as the brand. The outer Any test
                        // only short-circuits the empty case; the Where test alone gives the same
                        // answer, and the same holds for the OPPO and GOOGLE checks below.
                        if (DeviceConnection._usbDevice.Where(i => string.IsNullOrEmpty(i.Value.Brand) == false && i.Value.Brand.ToUpper() == "XIAOMI").ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// 有連接usb設備，並且連接的設備為聯想或摩托
        /// </summary>
        public bool IsHasUsbLenovoOrMotoDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        // Reuses GetLenovoOrMotoUsbDevice. Its lock on the same dictionary
                        // re-enters the lock this thread already holds.
                        return GetLenovoOrMotoUsbDevice != null;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// 有連接usb設備，並且連接的設備為OPPO
        /// </summary>
        public bool IsHasUsbOPPODevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        if (DeviceConnection._usbDevice.Where(i => string.IsNullOrEmpty(i.Value.Brand) == false && i.Value.Brand.ToUpper() == "OPPO").ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// 有連接usb設備，並且連接的設備為GOOGLE
        /// </summary>
        public bool IsHasUsbGOOGLEDevice
        {
            get
            {
                lock (DeviceConnection._usbDevice)
                {
                    if (DeviceConnection._usbDevice.Any())
                    {
                        if (DeviceConnection._usbDevice.Where(i => string.IsNullOrEmpty(i.Value.Brand) == false && i.Value.Brand.ToUpper() == "GOOGLE").ToList().Count() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates the single instance with double-checked locking. The outer null test skips the
        /// lock once the object exists, and the inner test stops two threads that both saw null
        /// from each building an object.
        /// </summary>
        public static AndroidConnect Instance
        {
            get
            {
                if (_androidConnect == null)
                {
                    lock (_lockInit)
                    {
                        if (_androidConnect == null)
                        {
                            _androidConnect = new AndroidConnect();
                        }
                    }
                }
                return _androidConnect;
            }
        }

        /// <summary>
        /// Static field initializers run before any static member is used, so this lock object
        /// exists by the time Instance first locks it.
        /// </summary>
        private static object _lockInit = new object();

        /// <summary>
        /// Private, so Instance is the only way to obtain an object.
        /// </summary>
        private AndroidConnect()
        {
        }

        public bool EnterDownloadModel()
        {
            // Wraps the whole command in an extra pair of quotes, which cmd /c strips. This keeps
            // the quoted path to adb.exe in the application directory intact even if the path
            // contains spaces.
            string arg = "cmd /c \"\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adb.exe") + "\" reboot download \"";
            ProcessStartInfo start = new ProcessStartInfo
            {
                Arguments = arg,
                CreateNoWindow = true,
                FileName = "cmd",
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using Process process = new Process { StartInfo = start };
            process.Start();
            // ReadToEnd blocks until adb closes its error stream. Any text on that stream, even a
            // warning, counts as failure and skips the wait below.
            string error = process.StandardError.ReadToEnd();
            bool status = string.IsNullOrEmpty(error);
            // The five-second pause gives the phone time to reboot before IsFlashMode is checked.
            // If the reboot takes longer, the method returns false even though the command itself
            // succeeded.
            if (status) { Thread.Sleep(5000); }
            return status && this.IsFlashMode();
        }

        /// <summary>
        /// 通過硬件設備號獲取對應設備信息
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        public AdbDevice GetDeviceBySerialNumber(string serialNumber)
        {
            AdbDevice adbDevice = null;
            lock (DeviceConnection._adbDevices)
            {
                // TryGetValue leaves adbDevice null when the key is absent, so an unknown serial
                // returns null rather than throwing.
                DeviceConnection._adbDevices.TryGetValue(serialNumber, out adbDevice);
            }
            return adbDevice;
        }

        /// <summary>
        /// 比較是否連接的Usb設備的品牌
        /// </summary>
        /// <param name="brand"></param>
        /// <returns></returns>
        public bool CompareBrand(string brand)
        {
            lock (DeviceConnection._usbDevice)
            {
                if (DeviceConnection._usbDevice.Any())
                {
                    // Substring match in upper case: CompareBrand("sam") is true for a Samsung
                    // device. A null argument throws as soon as a branded device is present,
                    // because brand.ToUpper() then runs.
                    if (DeviceConnection._usbDevice.Where(i => string.IsNullOrEmpty(i.Value.Brand) == false && i.Value.Brand.ToUpper().Contains(brand.ToUpper())).ToList().Count() > 0)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// 比較是否連接的USB設備的名稱
        /// </summary>
        /// <param name="brand"></param>
        /// <returns></returns>
        public bool CompareBrandByDescription(string brand)
        {
            lock (DeviceConnection._usbDevice)
            {
                if (DeviceConnection._usbDevice.Any())
                {
                    // Runs the same substring test against DescriptionName instead of Brand. It
                    // can therefore match a device whose Brand is unset but whose description
                    // contains the text.
                    if (DeviceConnection._usbDevice.Where(i => string.IsNullOrEmpty(i.Value.DescriptionName) == false && i.Value.DescriptionName.ToUpper().Contains(brand.ToUpper())).ToList().Count() > 0)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// 已經連接的usb設備名稱
        /// </summary>
        public string ConnectedUSBDeviceName
        {
            get
            {
                // Locked read of whichever USB entry the dictionary yields first, branded or not.
                lock (DeviceConnection._usbDevice)
                {
                    return DeviceConnection._usbDevice.Values.FirstOrDefault()?.DescriptionName;
                }
            }
        }

        /// <summary>
        /// Handlers are wired before the monitor starts, so the first events from DeviceConnection
        /// already reach this class. Each call adds another set of handlers, so a second call makes
        /// every forwarded event fire twice.
        /// </summary>
        public void MonitorConnection()
        {
            RegistEvent();
            Action startMonitor = delegate ()
            {
                DeviceConnection.Instance.StartMonitor();
            };
            FunctionInvoke.InvokeByThread(startMonitor, "MonitorConnection");
        }

        public void RefreshStorage(string serialNumber) {
            // Refetches device info for the given serial. Nothing is returned; DeviceInfoGet puts
            // the result on the listed device.
            new Core.AndroidConnect.New.Info.DeviceInfoGet().GetDeviceInfo(serialNumber);
        }

        #region 所有的事件

        /// <summary>
        /// Subscribes one private forwarder to each DeviceConnection event. This class never
        /// removes them, so forwarding lasts as long as the DeviceConnection instance does.
        /// </summary>
        private void RegistEvent()
        {
            var connection = DeviceConnection.Instance;
            connection.MonitorErrorEvent += Connection_MonitorErrorEvent;
            connection.DeviceConnectingEvent += Connection_DeviceConnectingEvent;
            connection.DeviceConnectingMessageEvent += Connection_DeviceConnectingMessageEvent;
            connection.DeviceConnectFailedEvent += Connection_DeviceConnectFailedEvent;
            connection.DeviceConnectedEvent += Connection_DeviceConnectedEvent;
            connection.DeviceMessageEvent += Connection_DeviceMessageEvent;
            connection.DeviceDisconnectedEvent += Connection_DeviceDisconnectedEvent;
            connection.UsbDeviceDisconnectedEvent += Connection_UsbDeviceDisconnectedEvent;
            connection.USBDeviceConnectingEvent += Connection_USBDeviceConnectingEvent;
            connection.CloseSecureFolderEvent += Connection_CloseSecureFolderEvent;
        }

        /// <summary>
        /// Returns false when nobody subscribes. When several handlers subscribe to a Func event,
        /// only the last handler's result comes back, and the same holds for every bool forwarder
        /// below.
        /// </summary>
        private bool Connection_CloseSecureFolderEvent(AdbDevice device)
        {
            return this.CloseSecureFolderEvent?.Invoke(device) ?? false;
        }

        private void Connection_UsbDeviceDisconnectedEvent(UsbDevice device)
        {
            this.UsbDeviceDisconnectedEvent?.Invoke(device);
        }

        private void Connection_USBDeviceConnectingEvent(UsbDevice device)
        {
            this.USBDeviceConnectingEvent?.Invoke(device);
        }

        private bool Connection_MonitorErrorEvent(MonitorErrorType errorType)
        {
            // Defaults to true when nobody listens, as the connecting forwarder also does. The
            // connect-failed forwarder defaults to false instead; DeviceConnection decides what
            // each answer means.
            return this.MonitorErrorEvent == null ? true : this.MonitorErrorEvent(errorType);
        }

        private bool Connection_DeviceConnectingEvent(AdbDevice device)
        {
            return this.DeviceConnectingEvent == null ? true : this.DeviceConnectingEvent(device);
        }

        private void Connection_DeviceConnectingMessageEvent(ConnectMessageType messageType, AdbDevice device)
        {
            DeviceConnectingMessageEvent?.Invoke(messageType, device);
        }

        private bool Connection_DeviceConnectFailedEvent(ConnectErrorModel error)
        {
            return this.DeviceConnectFailedEvent == null ? false : this.DeviceConnectFailedEvent(error);
        }

        private void Connection_DeviceConnectedEvent(AdbDevice device)
        {
            this.DeviceConnectedEvent?.Invoke(device);
        }

        private void Connection_DeviceMessageEvent(AdWifiConnStatusCode statusCode)
        {
            this.DeviceMessageEvent?.Invoke(statusCode);
        }

        private void Connection_DeviceDisconnectedEvent(AdbDevice device)
        {
            this.DeviceDisconnectedEvent?.Invoke(device);
        }
        #endregion
    }
}
