using System.Collections.Generic;
using Project.DB.WhatsApp.AndroidEntity;

namespace Project.DB.WhatsApp
{
    /// <summary>
    /// The contacts database of an Android WhatsApp backup, read in place.
    /// </summary>
    public class AndroidWADb : SQLiteTableReader
    {
        public AndroidWADb(string waDbPath) : base(waDbPath)
        {
        }

        public List<wa_contacts> GetWa_Contacts() => GetTable<wa_contacts>();
    }
}
