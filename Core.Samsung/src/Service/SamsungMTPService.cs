/*
 * Finds phones exposed as modem serial ports through WMI's Win32_SerialPort class, queries each
 * one over its port and parses the reply into DeviceInfo records. flashMode selects both the query
 * and the reply pattern: AT+DEVCONINFO for a phone running normally, DVIF for one in download
 * mode. A port that answers BUSY, returns a reply the pattern does not match, or throws is left
 * out, so the list can be empty.
 */
using Core.Samsung.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;

namespace Core.Samsung.Service
{
    public class SamsungMTPService
    {
        public List<DeviceInfo> GetDeviceInfos(bool flashMode)
        {
            List<DeviceInfo> deviceInfos = new List<DeviceInfo>();
            foreach (ManagementObject mObject in new ManagementClass("Win32_SerialPort").GetInstances())
            {
                // Only ports whose WMI name contains this text are queried.
                if (mObject["name"].ToString().Contains("SAMSUNG Mobile USB Modem")) 
                {
                    try
                    {
                        // Each matching port costs at least 1.3 seconds of fixed sleeps, and ports
                        // are handled one after another.
                        Thread.Sleep(1000);
                        using SerialPort serialPort = new SerialPort();
                        serialPort.PortName = mObject["deviceid"].ToString();
                        serialPort.DataBits = 8;
                        // The port uses 19200 baud and 8 data bits; other settings keep
                        // SerialPort's defaults.
                        serialPort.BaudRate = 19200;
                        Thread.Sleep(100);
                        if (!serialPort.IsOpen)
                        {
                            serialPort.Open();
                        }
                        Thread.Sleep(100);
                        if (!flashMode)
                        {
                            serialPort.WriteLine("AT+DEVCONINFO" + "\r");
                        }
                        else
                        {
                            serialPort.WriteLine("DVIF" + "\r");
                        }
                        Thread.Sleep(100);
                        // ReadExisting returns only what arrived during the 100 ms wait, so a
                        // slower reply comes back partial or empty and fails the pattern.
                        var result = serialPort.ReadExisting();
                        serialPort.Close();
                        if (result.Contains("BUSY"))
                        {
                            serialPort.Dispose();
                            continue;
                        }
                        if (!flashMode)
                        {
                            // Group 1 is MN, groups 3 to 5 are the first three VER fields, 7 is
                            // PRD, 8 is SN, 9 is IMEI and 10 is UN; groups 2 and 6 are not used.
                            Regex regex = new Regex(@"MN\((.*?)\);BASE\((.*?)\);VER\((.*?)/(.*?)/(.*?)/(.*?)\);HIDVER\(.*?\);MNC\(.*?\);MCC\(.*?\);PRD\((.*?)\);.*?SN\((.*?)\);IMEI\((.*?)\);UN\((.*?)\);");
                            GroupCollection matches = regex.Match(result).Groups;
                            if (matches[0].Success)
                            {
                                DeviceInfo deviceInfo = new DeviceInfo();
                                deviceInfo.Model = matches[1].Value;
                                deviceInfo.DeviceName = matches[1].Value;
                                deviceInfo.PDAVersion = matches[3].Value;
                                deviceInfo.CSCVersion = matches[4].Value;
                                deviceInfo.MODEMVersion = matches[5].Value;
                                // Region is the last three characters of PRD, so PRD(ABC123XYZ)
                                // gives XYZ. A PRD shorter than three characters throws, and the
                                // catch below drops that port.
                                deviceInfo.Region = matches[7].Value.Substring(matches[7].Value.Length - 3);
                                deviceInfo.SN = matches[8].Value;
                                deviceInfo.IMEI = matches[9].Value;
                                deviceInfo.UN = matches[10].Value;
                                deviceInfos.Add(deviceInfo);
                                Trace.TraceInformation("MTP Info : " + result);
                            }
                        }
                        else
                        {
                            // The final TMU_TEMP group is lazy at the end of the pattern, so it
                            // always matches empty. Only MODEL, UN, SALES (group 8) and VER (group
                            // 9) are kept.
                            Regex regex = new Regex(@"MODEL=(.*?);UN=(.*?);CAPA=(.*?);VENDOR=(.*?);FWVER=(.*?);PRODUCT=(.*?);PROV=(.*?);SALES=(.*?);VER=(.*?);DID=(.*?);TMU_TEMP=(.*?)");
                            GroupCollection matches = regex.Match(result).Groups;
                            if (matches[0].Success)
                            {
                                DeviceInfo deviceInfo = new DeviceInfo();
                                deviceInfo.Model = matches[1].Value;
                                deviceInfo.UN = matches[2].Value;
                                deviceInfo.Region = matches[8].Value;
                                deviceInfo.PDAVersion = matches[9].Value;
                                deviceInfos.Add(deviceInfo);
                                Trace.TraceInformation("Download Mode Info : " + result);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one port is logged and the scan continues with the next
                        // port.
                        Trace.TraceError(ex.Message);
                    }
                }
            }
            return deviceInfos;
        }
    }
}
