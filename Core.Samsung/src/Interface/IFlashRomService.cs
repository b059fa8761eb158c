using Core.Samsung.Enums;
using Core.Samsung.Model;
using System;

namespace Core.Samsung.Interface
{
    public interface IFlashRomService
    {
        void StartFlash(string path, bool repair, bool erase = false);

        string ExtractRom(string zipPath);

        event Action<string, bool> DeviceConnectEvent;

        /// <summary>
        /// Reports the step with total and current progress values.
        /// </summary>
        event Action<FlashStep, double, double> ProgressEvent;

        event Action<bool> CompleteEvent;

        void Stop();

        void Init();
    }
}
