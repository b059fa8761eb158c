using System.IO;

namespace calriVio.Service.WhatsApp
{
    public enum WhatsAppDataBaseType
    {
        /// <summary>
        /// The message database (msgstore.db, with its -wal and -shm files).
        /// </summary>
        Message,
        /// <summary>
        /// The contacts database (wa.db).
        /// </summary>
        Contact,
        /// <summary>
        /// The preferences file holding the own number (registration_jid).
        /// </summary>
        Account
    }

    /// <summary>
    /// Where the files of an Android WhatsApp backup lie: the app's data folders (databases,
    /// shared_prefs, files) at its root and the WhatsApp media folder under "WhatsApp".
    /// </summary>
    public static class WhatsAppBackupNameConfig
    {
        public static string GetDataBaseFullPath(string backupPath, WhatsAppDataBaseType type)
        {
            switch (type)
            {
                case WhatsAppDataBaseType.Contact:
                    return Path.Combine(backupPath, "databases", "wa.db");
                case WhatsAppDataBaseType.Account:
                    return Path.Combine(backupPath, "shared_prefs", "com.whatsapp_preferences_light.xml");
                default:
                    return Path.Combine(backupPath, "databases", "msgstore.db");
            }
        }

        /// <summary>
        /// The folder of the chat and contact pictures, "&lt;jid&gt;.j" each.
        /// </summary>
        public static string GetChatIconSavePath(string backupPath)
        {
            return Path.Combine(backupPath, "files", "Avatars");
        }
    }
}
