using Service.Export.Model.SocailModel;

namespace Service.Google
{
    /// <summary>
    /// Reads backups of phone apps into the models the data pages show and the exports write.
    /// </summary>
    public interface IGoogle
    {
        /// <summary>
        /// The chats (with their messages) and the calls of the Android WhatsApp backup in the
        /// folder; with isAnalysisDeleteData the deleted rows still in its database are added,
        /// flagged. Null when the backup cannot be read.
        /// </summary>
        SocialDetailModel GetAndroidWhatsAppData(string backupPath, bool isAnalysisDeleteData);
    }
}
