using System.Collections.Generic;
using System.Linq;

using Core.AndroidSupport.AdbTool;

using Service.Android.Rom.Model;

namespace Service.Android
{
    /// <summary>
    /// Reads a Samsung phone's firmware identity over adb.
    /// </summary>
    public class GetRomInfo
    {
        private readonly string _serialNumber;

        public GetRomInfo(string serialNumber)
        {
            _serialNumber = serialNumber;
        }

        /// <summary>
        /// Never null; a value the phone does not give stays empty.
        /// </summary>
        public SamRomModel GetSamsungRomModel()
        {
            Dictionary<string, string> properties = AdbHelper.GetProperties(_serialNumber);
            string Get(params string[] names)
            {
                string value = null;
                return names.Select(n => properties.TryGetValue(n, out value) ? value : null).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "";
            }
            return new SamRomModel
            {
                PDAVersion = Get("ro.build.PDA"),
                CSCVersion = Get("ril.official_cscver"),
                // The baseband may list one version per modem.
                MODEMVersion = Get("gsm.version.baseband").Split(',')[0],
                Region = Get("ro.csc.sales_code", "persist.omc.sales_code", "ril.sales_code"),
                Model = Get("ro.product.model"),
            };
        }
    }
}
