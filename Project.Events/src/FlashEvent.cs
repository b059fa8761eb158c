/*
 * Carries an integer msg and two pointer-sized nint values, wParam and lParam, to subscribers.
 */
using Prism.Events;

namespace Project.Events
{
    public class FlashEvent : EventBase<FlashEventData>
    {
        public FlashEvent()
        {
        }
    }

    public class FlashEventData
    {
        public int msg { get; set; }
        public nint wParam { get; set; }
        public nint lParam { get; set; }
    }
}
