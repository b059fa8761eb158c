using Project.Enums.Data;
using System.Collections.Generic;

namespace Module.Extract.Model.SIM
{
    /// <summary>
    /// The SIM flow's state: the tracked phone and the contacts chosen for the export.
    /// </summary>
    public class SIMParameter
    {
        /// <summary>
        /// Set when returning to the data page, which then keeps its list instead of reloading.
        /// </summary>
        public bool IsBack { get; set; }

        public string DeviceNumber { get; set; }

        public Dictionary<DataCategory, List<object>> TransferData { get; set; } = new Dictionary<DataCategory, List<object>>();
    }
}
