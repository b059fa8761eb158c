/*
 * Abstract bases over Prism's PubSubEvent, one without a payload and one typed, that the events
 * here derive from.
 */
using Prism.Events;

namespace Project.Events
{
    public abstract class EventBase : PubSubEvent
    {
    }

    public abstract class EventBase<T> : PubSubEvent<T>
    {
    }
}
