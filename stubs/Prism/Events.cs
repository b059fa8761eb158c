// Stand-in for the Prism library's events (Prism.Events): the event aggregator and its
// publish/subscribe events, written from the program's calls.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// One instance of each event type, shared by every publisher and subscriber.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out EventBase found))
                {
                    found = new TEventType();
                    _events.Add(typeof(TEventType), found);
                }
                return (TEventType)found;
            }
        }
    }

    /// <summary>
    /// Holds the subscribers of one event; publishing calls each of them on the publisher's thread.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Delegate> _subscriptions = new List<Delegate>();

        protected void InternalSubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(action);
            }
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                _subscriptions.Remove(action);
            }
        }

        protected Delegate[] GetSubscriptions()
        {
            lock (_subscriptions)
            {
                return _subscriptions.ToArray();
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action)
        {
            InternalSubscribe(action);
        }

        public void Publish()
        {
            foreach (Action action in GetSubscriptions())
            {
                action();
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action)
        {
            InternalSubscribe(action);
        }

        /// <summary>
        /// Removes the subscription made with an equal delegate (same method and target).
        /// </summary>
        public void Unsubscribe(Action<TPayload> subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> action in GetSubscriptions())
            {
                action(payload);
            }
        }
    }
}
