/*
 * Prism pub-sub event that carries a single boolean value to subscribers.
 */
using Prism.Events;

namespace Project.Events
{
    public class EventSupportTwinkle : EventBase<bool>
    {
    }
}
