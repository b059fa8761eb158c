using Core.Samsung.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace Core.Samsung.Service
{
    /// <summary>
    /// Looks firmware up in the catalogue on the firmware host (SamsungService.FirmwareHost).
    /// </summary>
    public class DowngradeService
    {
        /// <summary>
        /// Returns the catalogue entries with this PDA (and region, when given), never null.
        /// webExistRomInfo gets an entry of the same model (the PDA starts with the model code)
        /// even when nothing matches.
        /// </summary>
        public List<RomInfo> GetRomInfos(string region, string version, ref RomInfo webExistRomInfo)
        {
            List<RomInfo> result = new List<RomInfo>();
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    string json = client.GetStringAsync(SamsungService.FirmwareHost + "/firmware").GetAwaiter().GetResult();
                    List<RomInfo> catalogue = JsonSerializer.Deserialize<List<RomInfo>>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                    result = catalogue.Where(p => string.Equals(p.PDA, version, StringComparison.OrdinalIgnoreCase)
                        && (string.IsNullOrEmpty(region) || string.Equals(p.Region, region, StringComparison.OrdinalIgnoreCase))).ToList();
                    RomInfo webRom = catalogue.FirstOrDefault(p => !string.IsNullOrEmpty(p.Model) && !string.IsNullOrEmpty(version)
                        && version.StartsWith(p.Model.Substring(p.Model.IndexOf('-') + 1), StringComparison.OrdinalIgnoreCase));
                    if (webRom != null)
                    {
                        webExistRomInfo = webRom;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("get rom infos ex: " + ex.Message);
            }
            return result;
        }
    }
}
