using Module.Base.Model.DataDisplayed;
using Service.Android.Rom.Model;

namespace Module.Extract.Model.Phone
{
    /// <summary>
    /// The broken-phone flow's state: the firmware read from the phone or found on the web, the
    /// downloaded package, and the data types chosen.
    /// </summary>
    public class PhoneParameter
    {
        public SamRomModel SamRomModel { get; set; }

        public SamRomModel WebSamRomModel { get; set; }

        public string WebPhoneModel { get; set; }

        public DataCategoryBase CategoryRoot { get; set; }

        /// <summary>
        /// Local path of the firmware package to flash.
        /// </summary>
        public string romPath { get; set; }
    }
}
