/*
 * Prism pub-sub event that hands one string payload to its subscribers.
 */
using Prism.Events;

namespace Project.Events
{
    public class EventSelectBrandWindow : EventBase<string>
    {
    }
}
