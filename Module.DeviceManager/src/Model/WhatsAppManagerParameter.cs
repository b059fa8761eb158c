using Module.Base.Model;
using Module.Base.Model.Parameter;
using Project.Enums;

namespace Module.DeviceManager.Model
{
    /// <summary>
    /// State carried between the WhatsApp manager's pages: what it does, and between which phones.
    /// </summary>
    public class WhatsAppManagerParameter : ModuleParameterBase
    {
        public WhatsAppFunctionType FunctionType { get; set; }

        public EnumTransferType TransferType { get; set; }

        public DeviceModel SourceDevice { get; set; }

        public DeviceModel TargetDevice { get; set; }

        /// <summary>
        /// The serial of the phone the next step works on.
        /// </summary>
        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// What the WhatsApp manager does with the chats.
    /// </summary>
    public enum WhatsAppFunctionType
    {
        Backup,
        Transfer,
        Restore
    }
}
