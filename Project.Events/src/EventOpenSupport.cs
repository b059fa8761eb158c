/*
 * Prism pub-sub event whose payload is a single boolean flag.
 */
using Prism.Events;

namespace Project.Events
{
    public class EventOpenSupport : EventBase<bool>
    {
        //请求打开客服窗口
    }
}
