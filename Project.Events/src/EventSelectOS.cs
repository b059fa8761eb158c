/*
 * Publishes a string to subscribers through Prism's event aggregator.
 */
using Prism.Events;

namespace Project.Events
{
    public class EventSelectOS : EventBase<string>
    {
        //切换操作系统
    }
}
