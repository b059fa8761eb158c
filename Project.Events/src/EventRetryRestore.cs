/*
 * Prism event with no payload, so subscribers react to the publication alone.
 */
using Prism.Events;

namespace Project.Events
{
    public class EventRetryRestore : EventBase
    {
    }
}
