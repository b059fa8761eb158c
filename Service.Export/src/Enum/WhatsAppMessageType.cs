namespace Service.Export.Enum
{
    /// <summary>
    /// The "type" of a message in the WhatsApp HTML export's data, read by its page.
    /// </summary>
    public static class WhatsAppMessageType
    {
        public const string system = "system";
        public const string link = "link";
        public const string circle_video = "circle_video";
        public const string text = "text";
        public const string video = "video";
        public const string image = "image";
        public const string face = "face";
        public const string location = "location";
        public const string audio = "audio";
        public const string contact = "contact";
        public const string doc = "doc";
        public const string vote = "vote";
    }

    /// <summary>
    /// The "docType" of a document message in the WhatsApp HTML export, which picks its icon.
    /// </summary>
    public static class WhatsAppDocType
    {
        public const string generic = "generic";
        public const string pdf = "pdf";
        public const string xls = "xls";
        public const string doc = "doc";
        public const string txt = "txt";
        public const string ppt = "ppt";
    }
}
