/*
 * The payload callback receives, from a subscriber, an action that accepts a CommitInfo.
 */
using Prism.Events;
using Service.DllResSvrLibrary;
using System;

namespace Project.Events
{
    public class CommitDevicePubSubEvent : EventBase<Action<Action<CommitInfo>>>
    {
    }
}
