namespace Core.Samsung.Model
{
    /// <summary>
    /// Step reported with ProgressEvent; only download comes with byte counts from this service.
    /// </summary>
    public enum PrepareRomStep
    {
        /// <summary>
        /// downloading the firmware
        /// </summary>
        download,
        /// <summary>
        /// checking the downloaded firmware
        /// </summary>
        check,
        /// <summary>
        /// verifying the downloaded firmware package
        /// </summary>
        decrypt,
        /// <summary>
        /// the callers' names for the download step, the one step raised with byte counts
        /// </summary>
        Decrypt = download,
        GetRomInfo = download
    }

    /// <summary>
    /// Flash steps reported by IFlashRomService.ProgressEvent.
    /// </summary>
    public enum FlashStep
    {
        /// <summary>
        /// extracting firmware folders(incremental upgrade firmware has additional decompression step)
        /// </summary>
        Extract,
        /// <summary>
        /// extracting the uploaded incremental AP_,the incremental upgrade has an additional decompression step in preparation to start flashing
        /// </summary>
        ExtractAP,
        /// <summary>
        /// packaging compressed files:
        /// Full package upgrade：extracting firmware file in advance
        /// Incremental upgrade：compressed Single_ExtractFiles and Extract_AP folder
        /// </summary>
        BaleAP,
        /// <summary>
        /// flashing firmware 
        /// </summary>
        FlashRom,
        /// <summary>
        /// the callers' names for the four steps above, in the same order
        /// </summary>
        GetDeviceInfo = Extract,
        Initialize = ExtractAP,
        FlashROM = BaleAP,
        PostProcess = FlashRom,
        Check = Extract,
        Verify = ExtractAP,
        SendFiles = BaleAP,
        Flash = FlashRom
    }
}
