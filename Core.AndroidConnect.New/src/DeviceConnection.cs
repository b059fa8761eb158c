using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;

using Core.AndroidConnect.New.Enums;
using Core.AndroidConnect.New.Info;
using Core.AndroidSupport.AdbTool;

using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.AndroidData.Model;

namespace Core.AndroidConnect.New
{
    /// <summary>
    /// Watches the phones on adb and on USB. The dictionaries are shared with their readers, who
    /// lock them while reading.
    /// </summary>
    public class DeviceConnection
    {
        #region 变量

        /// <summary>
        /// adb phones by serial number; DeviceInfo is null while a phone is still connecting
        /// </summary>
        public static Dictionary<string, AdbDevice> _adbDevices = new Dictionary<string, AdbDevice>();

        /// <summary>
        /// USB phones by "VID&amp;PID"
        /// </summary>
        public static Dictionary<string, UsbDevice> _usbDevice = new Dictionary<string, UsbDevice>();

        private static DeviceConnection _deviceConnection;

        private static object _lockInit = new object();

        private readonly object _lockScan = new object();

        /// <summary>
        /// Phones refused by DeviceConnectingEvent or whose information could not be read; they are
        /// left alone until they go away.
        /// </summary>
        private readonly HashSet<string> _skipped = new HashSet<string>();

        /// <summary>
        /// USB phones ("VID&amp;PID") the Samsung driver was installed for
        /// </summary>
        private readonly HashSet<string> _driverInstalled = new HashSet<string>();

        /// <summary>
        /// USB vendor ids of the brands the program knows
        /// </summary>
        private static readonly Dictionary<string, string> VendorBrands = new Dictionary<string, string>
        {
            { "04E8", "SAMSUNG" }, { "2717", "XIAOMI" }, { "22D9", "OPPO" },
            { "18D1", "GOOGLE" }, { "17EF", "LENOVO" }, { "22B8", "MOTOROLA" },
        };

        /// <summary>
        /// The adb states of a phone the program can work with; others (recovery, sideload, ...) are left out.
        /// </summary>
        private static readonly Dictionary<string, DeviceStatus> AdbStates = new Dictionary<string, DeviceStatus>
        {
            { "device", DeviceStatus.Driver }, { "unauthorized", DeviceStatus.Unauthorized }, { "offline", DeviceStatus.Offline },
        };

        #endregion

        #region 事件代理

        public event Func<MonitorErrorType, bool> MonitorErrorEvent;

        public event Func<AdbDevice, bool> DeviceConnectingEvent;

        public event Action<ConnectMessageType, AdbDevice> DeviceConnectingMessageEvent;

        public event Func<ConnectErrorModel, bool> DeviceConnectFailedEvent;

        public event Action<AdbDevice> DeviceConnectedEvent;

        public event Action<AdWifiConnStatusCode> DeviceMessageEvent;

        public event Action<AdbDevice> DeviceDisconnectedEvent;

        public event Action<UsbDevice> UsbDeviceDisconnectedEvent;

        public event Action<UsbDevice> USBDeviceConnectingEvent;

        public event Func<AdbDevice, bool> CloseSecureFolderEvent;

        #endregion

        public static DeviceConnection Instance
        {
            get
            {
                if (_deviceConnection == null)
                {
                    lock (_lockInit)
                    {
                        if (_deviceConnection == null)
                        {
                            _deviceConnection = new DeviceConnection();
                        }
                    }
                }
                return _deviceConnection;
            }
        }

        /// <summary>
        /// When set, a Samsung phone on USB whose driver is missing gets the Samsung driver installed.
        /// </summary>
        public bool CheckSamsungDriver { get; set; }

        private DeviceConnection()
        {
        }

        /// <summary>
        /// Scans USB and adb over and over. A scan that fails raises MonitorErrorEvent; its answer
        /// false stops the monitor.
        /// </summary>
        public void StartMonitor()
        {
            while (true)
            {
                if (!ScanUsbDevices() || !ScanAdbDevices())
                {
                    Trace.TraceWarning("DeviceConnection: monitor stopped");
                    return;
                }
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Scans adb once, so that the phones connected now are in _adbDevices.
        /// </summary>
        public void GetFirstConnectDevice()
        {
            ScanAdbDevices();
        }

        /// <summary>
        /// Whether a Samsung phone is in download mode (it shows on USB as 04E8:685D).
        /// </summary>
        public bool IsFlashMode()
        {
            lock (_usbDevice)
            {
                return _usbDevice.Values.Any(u => u.VID == "04E8" && u.PID == "685D");
            }
        }

        /// <summary>
        /// Installs the Samsung USB driver shipped under Driver\Samsung beside the program.
        /// </summary>
        public void InstallSamsungDriver(string vid, string pid)
        {
            string driverPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Driver", "Samsung");
            if (!OperatingSystem.IsWindows() || !Directory.Exists(driverPath))
            {
                Trace.TraceWarning("InstallSamsungDriver " + vid + "&" + pid + ": no driver at " + driverPath);
                return;
            }
            foreach (string inf in Directory.GetFiles(driverPath, "*.inf", SearchOption.AllDirectories))
            {
                ProcessStartInfo start = new ProcessStartInfo
                {
                    FileName = Path.Combine(Environment.SystemDirectory, "pnputil.exe"),
                    Arguments = "/add-driver \"" + inf + "\" /install",
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                using (Process process = Process.Start(start))
                {
                    process.WaitForExit();
                    Trace.TraceInformation("InstallSamsungDriver " + vid + "&" + pid + ": " + inf + " exit " + process.ExitCode);
                }
            }
        }

        #region adb

        private bool ScanAdbDevices()
        {
            lock (_lockScan)
            {
                Dictionary<string, string> states;
                try
                {
                    states = AdbHelper.GetDevices();
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("DeviceConnection adb: " + ex.Message);
                    return MonitorErrorEvent?.Invoke(MonitorErrorType.AdbFailed) ?? true;
                }
                _skipped.IntersectWith(states.Keys);
                List<AdbDevice> gone;
                lock (_adbDevices)
                {
                    gone = _adbDevices.Values.Where(d => !states.TryGetValue(d.SerialNumber, out string s) || !AdbStates.ContainsKey(s)).ToList();
                    gone.ForEach(d => _adbDevices.Remove(d.SerialNumber));
                }
                foreach (AdbDevice device in gone)
                {
                    DeviceDisconnectedEvent?.Invoke(device);
                    if (device.IP != null)
                    {
                        DeviceMessageEvent?.Invoke(AdWifiConnStatusCode.Disconnected);
                    }
                }
                foreach (KeyValuePair<string, string> state in states.Where(s => !_skipped.Contains(s.Key) && AdbStates.ContainsKey(s.Value)))
                {
                    AdbDevice device;
                    bool isNew;
                    lock (_adbDevices)
                    {
                        isNew = !_adbDevices.TryGetValue(state.Key, out device);
                        if (isNew)
                        {
                            // A serial "host:port" is a phone connected over Wi-Fi.
                            device = new AdbDevice { SerialNumber = state.Key, IP = state.Key.Contains(':') ? state.Key : null };
                            _adbDevices.Add(state.Key, device);
                        }
                    }
                    UpdateDevice(device, AdbStates[state.Value], isNew);
                }
            }
            return true;
        }

        private void UpdateDevice(AdbDevice device, DeviceStatus status, bool isNew)
        {
            if (status == DeviceStatus.Driver)
            {
                if (device.DeviceInfo == null)
                {
                    device.Status = status;
                    Connect(device);
                }
            }
            else if (isNew || device.Status != status)
            {
                device.Status = status;
                device.DeviceInfo = null;
                DeviceConnectingMessageEvent?.Invoke(status == DeviceStatus.Offline ? ConnectMessageType.Offline : ConnectMessageType.Unauthorized, device);
            }
        }

        private void Connect(AdbDevice device)
        {
            if (!(DeviceConnectingEvent?.Invoke(device) ?? true))
            {
                Skip(device);
                return;
            }
            DeviceConnectingMessageEvent?.Invoke(ConnectMessageType.ReadDeviceInfo, device);
            DeviceInfoGet infoGet = new DeviceInfoGet();
            DeviceInfo info = infoGet.GetDeviceInfo(device.SerialNumber);
            if (info == null)
            {
                // A handler that answers true has the phone tried again at the next scan.
                ConnectErrorModel error = new ConnectErrorModel { SerialNumber = device.SerialNumber, ErrorMessage = "The phone's information could not be read" };
                if (!(DeviceConnectFailedEvent?.Invoke(error) ?? false))
                {
                    Skip(device);
                }
                return;
            }
            device.Brand = infoGet.Brand;
            CloseSecureFolder(device);
            device.DeviceInfo = info;
            DeviceConnectedEvent?.Invoke(device);
            if (device.IP != null)
            {
                DeviceMessageEvent?.Invoke(AdWifiConnStatusCode.Connected);
            }
        }

        /// <summary>
        /// Samsung and OPPO keep the secure folder as a second user, whose data cannot be read while
        /// it runs. The user is asked to close it for as long as the handler answers that it was closed.
        /// </summary>
        private void CloseSecureFolder(AdbDevice device)
        {
            string brand = device.Brand?.ToUpper();
            while ((brand == "SAMSUNG" || brand == "OPPO")
                && Regex.IsMatch(AdbHelper.Execute("-s \"" + device.SerialNumber + "\" shell pm list users"), @"UserInfo\{[1-9][0-9]*:.*\}\s+running")
                && (CloseSecureFolderEvent?.Invoke(device) ?? false))
            {
            }
        }

        private void Skip(AdbDevice device)
        {
            _skipped.Add(device.SerialNumber);
            lock (_adbDevices)
            {
                _adbDevices.Remove(device.SerialNumber);
            }
        }

        #endregion

        #region usb

        private bool ScanUsbDevices()
        {
            if (!OperatingSystem.IsWindows())
            {
                return true;
            }
            Dictionary<string, UsbDevice> found = new Dictionary<string, UsbDevice>();
            HashSet<string> missingDriver = new HashSet<string>();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT DeviceID, Name, PNPClass, ConfigManagerErrorCode FROM Win32_PnPEntity WHERE DeviceID LIKE 'USB\\\\VID_%'"))
                {
                    foreach (ManagementBaseObject entity in searcher.Get())
                    {
                        Match match = Regex.Match(entity["DeviceID"]?.ToString() ?? "", @"VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
                        string vid = match.Groups[1].Value.ToUpper(), pid = match.Groups[2].Value.ToUpper(), key = vid + "&" + pid;
                        string pnpClass = entity["PNPClass"]?.ToString();
                        string brand;
                        bool isPhone = pnpClass == "WPD" || pnpClass == "AndroidUsbDeviceClass";
                        if (!match.Success || !(VendorBrands.TryGetValue(vid, out brand) || isPhone))
                        {
                            continue;
                        }
                        if (Convert.ToUInt32(entity["ConfigManagerErrorCode"] ?? 0u) != 0)
                        {
                            missingDriver.Add(key);
                        }
                        // The portable-device entry carries the name the user knows the phone by.
                        if (!found.ContainsKey(key) || pnpClass == "WPD")
                        {
                            found[key] = new UsbDevice { VID = vid, PID = pid, Brand = brand, DescriptionName = entity["Name"]?.ToString() };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("DeviceConnection usb: " + ex.Message);
                return MonitorErrorEvent?.Invoke(MonitorErrorType.UsbFailed) ?? true;
            }
            List<KeyValuePair<string, UsbDevice>> gone, added;
            lock (_usbDevice)
            {
                gone = _usbDevice.Where(u => !found.ContainsKey(u.Key)).ToList();
                added = found.Where(u => !_usbDevice.ContainsKey(u.Key)).ToList();
                gone.ForEach(u => _usbDevice.Remove(u.Key));
                added.ForEach(u => _usbDevice.Add(u.Key, u.Value));
            }
            gone.ForEach(u => UsbDeviceDisconnectedEvent?.Invoke(u.Value));
            added.ForEach(u => USBDeviceConnectingEvent?.Invoke(u.Value));
            // The driver is installed once for each Samsung phone that lacks it while the check is on.
            _driverInstalled.IntersectWith(found.Keys);
            foreach (string key in missingDriver.Where(k => CheckSamsungDriver && found[k].Brand == "SAMSUNG" && _driverInstalled.Add(k)))
            {
                InstallSamsungDriver(found[key].VID, found[key].PID);
            }
            return true;
        }

        #endregion
    }
}
