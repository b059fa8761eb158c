using Module.Base.Model.Parameter;
using Module.Extract.Model.Phone;
using Module.Extract.Model.SIM;
using Project.AndroidData.Connect;

namespace Module.Extract.Model
{
    /// <summary>
    /// State carried between the extract pages for one pass through a flow: the SIM flow keeps
    /// its state in sIMParameter, the broken-phone flow in phoneParameter and the devices.
    /// </summary>
    public class ExtractModuleParameter : ModuleParameterBase
    {
        public SIMParameter sIMParameter { get; set; }

        /// <summary>
        /// The phone the SIM contacts are exported from.
        /// </summary>
        public AdbDevice _currentDevice { get; set; }

        public PhoneParameter phoneParameter { get; set; }

        public AdbDevice adbDevice { get; set; }

        public UsbDevice usbDevice { get; set; }

        /// <summary>
        /// The data types chosen on the broken-phone home page, e.g. "Contacts,Photos".
        /// </summary>
        public string SelectedTypeString { get; set; }

        public bool IsFromPDAMatch { get; set; }
    }
}
