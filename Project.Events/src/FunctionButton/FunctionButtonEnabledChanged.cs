/*
 * Each payload type T gives a distinct event type, fetched separately from the aggregator.
 */
using Prism.Events;

namespace Project.Events.FunctionButton
{
    public class FunctionButtonEnabledChanged<T> : EventBase<T>
    {
        public FunctionButtonEnabledChanged()
        {
        }
    }
}
