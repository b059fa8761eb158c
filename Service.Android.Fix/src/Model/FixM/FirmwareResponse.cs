/*
 * Decrypted server reply. FixM reads only LatestRom, and a null LatestRom means no ROM was
 * offered.
 */
namespace Service.Android.Fix.Model.FixM
{
    public class FirmwareResponse
    {
        public RomInfo CurrentRom { get; set; }
        public RomInfo LatestRom { get; set; }
    }
}
