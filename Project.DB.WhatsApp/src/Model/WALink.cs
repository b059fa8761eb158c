using System;
using Project.DB.WhatsApp.AndroidEntity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// The link preview of a message.
    /// </summary>
    public class WALink
    {
        public string Url { get; set; }
        public string Url2 { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public DateTime TimeStamp { get; set; }
        public byte[] ThumbData { get; set; }
        public message_link AndroidMessageLink { get; set; }
    }
}
