using Module.Base.Model.DataDisplayed;
using System.Collections.Generic;

namespace Module.Extract.Service
{
    /// <summary>
    /// Reads the data of a phone's SIM card.
    /// </summary>
    public interface ISIMDataService
    {
        /// <summary>
        /// The contacts on the SIM card of the phone with this serial number, one item each.
        /// </summary>
        List<DataItemBase> QueryContact(string deviceNumber);
    }
}
