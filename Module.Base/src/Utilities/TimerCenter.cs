using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Module.Base.Utilities
{
    /// <summary>
    /// Named timers on the UI thread: a page starts one by name and stops it by the same name.
    /// </summary>
    public class TimerCenter
    {
        private static readonly TimerCenter _instance = new TimerCenter();

        private readonly Dictionary<string, DispatcherTimer> _timers = new Dictionary<string, DispatcherTimer>();

        public static TimerCenter Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Starts (or restarts) the timer name, which calls callBack every seconds seconds until stopped.
        /// </summary>
        public void StartTimer(string name, int seconds, EventHandler callBack)
        {
            StopTimer(name);
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
            timer.Tick += callBack;
            _timers[name] = timer;
            timer.Start();
        }

        public void StopTimer(string name)
        {
            if (_timers.TryGetValue(name, out DispatcherTimer timer))
            {
                timer.Stop();
                _timers.Remove(name);
            }
        }
    }
}
