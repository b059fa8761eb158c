using System.Collections.Generic;
using Module.Base.Model.Parameter;
using Project.AndroidData.Connect;
using Project.Enums.Data;
using Service.Export.Model.SocailModel;

namespace Module.Recover.Model
{
    /// <summary>
    /// State carried between the recover pages for one pass through the module.
    /// </summary>
    public class RecoverModuleParameter : ModuleParameterBase
    {
        public WhatsAppRecoveryParameter whatsAppRecoveryParameter { get; set; } = new WhatsAppRecoveryParameter();

        public DeviceRecoverParameter DeviceRecoverParameter { get; set; } = new DeviceRecoverParameter();

        /// <summary>
        /// Whether the selection goes to a phone rather than to the computer.
        /// </summary>
        public bool IsToDevice { get; set; }
    }

    /// <summary>
    /// The WhatsApp backup shown, and what of it is handed on to the export.
    /// </summary>
    public class WhatsAppRecoveryParameter
    {
        /// <summary>
        /// Whether the data page reads the backup again when it is shown.
        /// </summary>
        public bool IsNeedReadData { get; set; }

        /// <summary>
        /// The backup folder (the layout WhatsAppBackupNameConfig reads).
        /// </summary>
        public string BackupPath { get; set; }

        public SocialDetailModel socialDetailModel { get; set; }

        public Dictionary<DataCategory, List<object>> TransferData { get; set; }

        /// <summary>
        /// The phone chosen to receive the data.
        /// </summary>
        public AdbDevice _currentDevice { get; set; }
    }

    public class DeviceRecoverParameter
    {
        public string DeviceNumber { get; set; }
    }
}
