using System;
using System.Collections.Generic;
using Project.DB.WhatsApp.AndroidEntity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// One message of a chat. Media stays null for a message without media, location or card.
    /// </summary>
    public class WAMessage
    {
        public bool IsDeleted { get; set; }
        public int Status { get; set; }
        public bool FromMe { get; set; }
        public string StanzaID { get; set; }
        public int Sort { get; set; }
        public DateTime MessageDate { get; set; }
        public DateTime SendTime { get; set; }
        public DateTime ReceivedTime { get; set; }
        public int RecipientCount { get; set; }
        public string FromAccount { get; set; }
        public string FromAccountName { get; set; }
        public string ToAccount { get; set; }
        public bool IsGroup { get; set; }
        public string GroupAccount { get; set; }
        public Flags Flags { get; set; }
        public MessageType MessageType { get; set; }
        public string Text { get; set; }
        public string MediaSectionID { get; set; }
        public WAMedia Media { get; set; }
        public WALink Link { get; set; }
        public byte[] ContactIconBytes { get; set; }
        public messages AndroidData { get; set; }
        public message Android2022Data { get; set; }
        public message_thumbnail ThumbnailAndroidData { get; set; }
        public message_location AndroidLocationData { get; set; }
        public receipts AndroidReceipts { get; set; }
        public List<message_vcard> VCardAndroidData { get; set; }
        public List<message_poll_option> VoteAndroidData { get; set; }
    }
}
