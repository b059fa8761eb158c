/*
 * Declares the firmware preparation service: it looks up catalogue entries for a region and PDA,
 * downloads and checks a package, reports progress and errors through events, and can be stopped.
 */
using Core.Samsung.Enums;
using Core.Samsung.Model;
using Core.Tracing.Enum;
using System;
using System.Collections.Generic;

namespace Core.Samsung.Interface
{
    public interface ISamsungService
    {
        List<RomInfo> GetRomInfo(string region, string version, ref RomInfo webExistRomInfo);

        bool CheckVersionAvailable(string region, ref RomInfo version, ref RomInfo webExistRomInfo);

        string StartDownload(EventCategory TrackingEventCategory, string version, string romPath);

        string StartDownload(EventCategory TrackingEventCategory, RomInfo samsungRomModel, string romPath);

        string GetRomPath(string romDir, RomInfo samsungRomModel);

        bool CheckRomCompleteness(string romPath);

        void Stop();

        /// <summary>
        /// Byte counts are long, so packages over 2 GB report without overflow.
        /// </summary>
        event Action<PrepareRomStep, long, long> ProgressEvent;

        event Action<RomGetError> ErrorEvent;
    }
}
