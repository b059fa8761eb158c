/*
 * The payload is a callback, and a subscriber invokes it to hand back a string-to-bool check
 * function.
 */
using Prism.Events;
using System;

namespace Project.Events
{
    public class CheckHasAvailableCountPubSubEvent : EventBase<Action<Func<string, bool>>>
    {
    }
}
