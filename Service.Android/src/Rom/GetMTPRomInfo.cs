using System.Linq;

using Core.Samsung.Model;
using Core.Samsung.Service;

using Service.Android.Rom.Model;

namespace Service.Android.Rom
{
    /// <summary>
    /// Reads a Samsung phone's firmware identity over its modem port, in MTP or in download mode.
    /// </summary>
    public class GetMTPRomInfo
    {
        /// <summary>
        /// The first Samsung phone that answers, null when none does.
        /// </summary>
        public SamRomModel GetSamsungRomModel(bool isFlashMode)
        {
            DeviceInfo info = new SamsungMTPService().GetDeviceInfos(isFlashMode).FirstOrDefault();
            if (info == null)
            {
                return null;
            }
            return new SamRomModel
            {
                PDAVersion = info.PDAVersion,
                CSCVersion = info.CSCVersion,
                MODEMVersion = info.MODEMVersion,
                Region = info.Region,
                Model = info.Model,
            };
        }
    }
}
