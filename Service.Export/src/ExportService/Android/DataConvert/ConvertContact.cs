namespace Service.Export.ExportService.Android.DataConvert
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Contacts as IMBContact, both for the phone and for the PC: IMBContact items as they are, and
    /// the cards of .vcf files (given by path).
    /// </summary>
    internal class ConvertContact : ConvertBase
    {
        internal override List<object> ConvertToExportToDeviceModel(List<object> list)
        {
            var contacts = new List<object>();
            foreach (var item in list)
            {
                if (item is IMBContact contact)
                {
                    contacts.Add(contact);
                }
                else if (item is string path && File.Exists(path))
                {
                    contacts.AddRange(ReadVCards(File.ReadAllText(path)));
                }
            }
            return contacts;
        }

        internal override List<object> ConvertToExportToPCModel(List<object> list)
        {
            return ConvertToExportToDeviceModel(list);
        }

        /// <summary>
        /// The cards of a vCard text: name (FN, else N), phone numbers (TEL) and e-mail addresses (EMAIL).
        /// </summary>
        private static List<IMBContact> ReadVCards(string text)
        {
            var contacts = new List<IMBContact>();
            IMBContact contact = null;
            foreach (var rawLine in text.Replace("\r\n ", "").Replace("\n ", "").Split('\n'))
            {
                var line = rawLine.TrimEnd('\r');
                int colon = line.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                var name = line.Substring(0, colon).Split(';')[0].ToUpperInvariant();
                var value = line.Substring(colon + 1).Trim();
                if (name == "BEGIN" && value.Equals("VCARD", StringComparison.OrdinalIgnoreCase))
                {
                    contact = new IMBContact();
                }
                else if (contact == null)
                {
                    continue;
                }
                else if (name == "END")
                {
                    contacts.Add(contact);
                    contact = null;
                }
                else if (name == "FN")
                {
                    contact.CName = value;
                }
                else if (name == "N" && contact.CName == "")
                {
                    contact.CName = string.Join(" ", Array.FindAll(value.Split(';'), p => p != "")).Trim();
                }
                else if (name == "TEL")
                {
                    var type = line.Substring(0, colon).ToUpperInvariant();
                    contact.Phone.Add(new IMBContact.Types.Phone { PNumber = value, PType = type.Contains("HOME") ? "home" : type.Contains("WORK") ? "work" : "mobile" });
                }
                else if (name == "EMAIL")
                {
                    contact.CEmail.Add(value);
                }
            }
            return contacts;
        }
    }
}
