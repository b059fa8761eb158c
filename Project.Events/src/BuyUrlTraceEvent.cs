/*
 * Prism pub-sub event that carries a single string payload to subscribers.
 */
using Prism.Events;

namespace Project.Events
{
    public class BuyUrlTraceEvent : EventBase<string>
    {
    }
}
