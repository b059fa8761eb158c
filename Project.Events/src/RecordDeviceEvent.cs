/*
 * Publishes a RecordModel holding two strings, Name and Number, through the Prism aggregator.
 */
using Prism.Events;

namespace Project.Events
{
    public class RecordDeviceEvent : EventBase<RecordModel>
    {
        public RecordDeviceEvent()
        {
        }
    }

    public class RecordModel
    {
        public string Name { get; set; }

        public string Number { get; set; }
    }
}
