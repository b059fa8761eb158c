/*
 * Forwards a WPF KeyEventArgs to subscribers through the event aggregator.
 */
using Prism.Events;
using System.Windows.Input;

namespace Project.Events
{
    public class EventKeyDown : EventBase<KeyEventArgs>
    {
    }
}
