/*
 * Prism event with no payload, so subscribers receive the notification with no data.
 */
using Prism.Events;

namespace Project.Events
{
    public class WindowActivated : EventBase
    {
        //窗体被激活后
    }
}
