/*
 * Request body sent to the update server and serialized with Newtonsoft.Json. The short
 * JsonProperty names are the wire keys, and fields without that attribute go out under their own
 * names.
 */
using Newtonsoft.Json;

namespace Service.Android.Fix.Model.FixM
{
    public class DeviceInfo
    {
        [JsonProperty("b")]
        public string Brand;
        [JsonProperty("c")]
        public string Release;
        [JsonProperty("d")]
        public string Device;
        [JsonProperty("f")]
        public string Format = "1";
        [JsonProperty("isR")]
        public int IsRecovery;
        [JsonProperty("l")]
        public string Locale;
        [JsonProperty("n")]
        public string Extra = "";
        /// <summary>
        /// Carries the zone that GetFirmwareDownloadUrl sets before each request.
        /// </summary>
        public FixM_Options options = new FixM_Options();
        public string pcid;
        public string pkg;
        [JsonProperty("r")]
        public string Region;
        public string sid;
        public string sn;
        [JsonProperty("v")]
        public string Variant;
    }
}
