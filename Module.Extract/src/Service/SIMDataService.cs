using Core.AndroidSupport.AdbTool;
using Module.Base.Model.DataDisplayed;
using Project.Enums.Data;
using Service.Export.ExportService.Android;
using System.Collections.Generic;
using System.Linq;

namespace Module.Extract.Service
{
    /// <summary>
    /// Reads the SIM card's contacts over adb, each as the contact the PC export writes.
    /// </summary>
    public class SIMDataService : ISIMDataService
    {
        public List<DataItemBase> QueryContact(string deviceNumber)
        {
            return AdbHelper.QuerySimContacts(deviceNumber).Select(c =>
            {
                IMBContact contact = new IMBContact { CName = c.Name };
                contact.Phone.Add(new IMBContact.Types.Phone { PNumber = c.Number });
                return new DataItemBase { ItemType = DataCategory.SIMContact, OriginalData = contact };
            }).ToList();
        }
    }
}
