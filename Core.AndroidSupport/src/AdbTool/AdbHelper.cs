using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Core.AndroidSupport.AdbTool
{
    /// <summary>
    /// Asks phones through adb.exe, which sits beside the program.
    /// </summary>
    public static class AdbHelper
    {
        private static readonly Regex PropertyRegex = new Regex(@"^\[(.*?)\]: \[(.*)\]$");

        /// <summary>
        /// Runs adb.exe with the arguments and returns what it printed. Throws when adb.exe cannot be started.
        /// </summary>
        public static string Execute(string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo
            {
                FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adb.exe"),
                Arguments = arguments,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    Trace.TraceWarning("adb " + arguments + ": " + error.Result);
                }
                return output;
            }
        }

        /// <summary>
        /// The phones adb lists, serial number to state ("device", "unauthorized", "offline", ...).
        /// </summary>
        public static Dictionary<string, string> GetDevices()
        {
            Dictionary<string, string> devices = new Dictionary<string, string>();
            foreach (string line in Execute("devices").Split('\n').Select(l => l.Trim()))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 2 && !line.StartsWith("*"))
                {
                    devices[parts[0]] = parts[1];
                }
            }
            return devices;
        }

        /// <summary>
        /// All system properties of the phone (getprop); empty when the phone does not answer.
        /// </summary>
        public static Dictionary<string, string> GetProperties(string serialNumber)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            foreach (string line in Execute("-s \"" + serialNumber + "\" shell getprop").Split('\n'))
            {
                Match match = PropertyRegex.Match(line.Trim());
                if (match.Success)
                {
                    properties[match.Groups[1].Value] = match.Groups[2].Value;
                }
            }
            return properties;
        }

        /// <summary>
        /// Whether a SIM card is in the phone: gsm.sim.state holds one state per slot, and a slot
        /// that is neither absent nor unknown holds a card.
        /// </summary>
        public static bool IsHasSimcard(string serialNumber)
        {
            string state;
            if (!GetProperties(serialNumber).TryGetValue("gsm.sim.state", out state))
            {
                return false;
            }
            string[] empty = { "", "ABSENT", "NOT_READY", "UNKNOWN" };
            return state.Split(',').Any(s => !empty.Contains(s.Trim().ToUpper()));
        }

        private static readonly Regex SimContactRegex = new Regex(@"^Row: \d+ name=(.*), number=([^,]*)");

        /// <summary>
        /// The contacts stored on the phone's SIM card (the ADN records of the icc provider), in
        /// the order the card holds them; empty when there is no SIM or the phone does not answer.
        /// </summary>
        public static List<(string Name, string Number)> QuerySimContacts(string serialNumber)
        {
            List<(string Name, string Number)> contacts = new List<(string Name, string Number)>();
            foreach (string line in Execute("-s \"" + serialNumber + "\" shell content query --uri content://icc/adn").Split('\n'))
            {
                Match match = SimContactRegex.Match(line.Trim());
                if (match.Success)
                {
                    contacts.Add((NullToEmpty(match.Groups[1].Value), NullToEmpty(match.Groups[2].Value)));
                }
            }
            return contacts;
        }

        private static string NullToEmpty(string value)
        {
            return value == "NULL" || value == "null" ? "" : value;
        }
    }
}
