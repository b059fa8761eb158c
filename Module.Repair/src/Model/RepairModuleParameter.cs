/*
 * Holds the state the repair pages share: the chosen brand, the web phone model, two ROM models,
 * the ROM path, the ADB and USB device objects, and whether the current attempt is a retry.
 */
using Module.Base.Model.Parameter;
using Project.AndroidData.Connect;
using Project.Enums.Data;
using static Module.Base.Model.Parameter.ModuleParameterBase;

namespace Module.Repair.Model
{
    public class RepairModuleParameter : ModuleParameterBase
    {
        public string WebPhoneModel { get; set; }
        
        public Service.Android.Rom.Model.SamRomModel WebSamRomModel { get; set; }
        
        public Service.Android.Rom.Model.SamRomModel SamRomModel { get; set; }

        public string romPath { get; set; }

        public AdbDevice adbDevice { get; set; }

        public UsbDevice usbDevice { get; set; }
        /// <summary>
        /// 是否是重试
        /// </summary>
        public bool IsRetry { get; set; }

        public Base.Enums.BrandEnum DeviceBrand { get; set; }
    }
}
