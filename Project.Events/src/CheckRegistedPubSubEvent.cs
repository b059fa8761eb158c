/*
 * The publisher sends a callback, and a subscriber invokes it with a function that maps an object
 * to a VerifyResult.
 */
using Prism.Events;
using Service.DllResSvrLibrary;
using System;

namespace Project.Events
{
    public class CheckRegistedPubSubEvent : EventBase<Action<Func<object, VerifyResult>>>
    {
    }
}
