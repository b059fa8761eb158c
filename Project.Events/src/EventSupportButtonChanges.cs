using Prism.Events;

namespace Project.Events
{
    /// <summary>
    /// 改变客服按钮的激活状态
    /// </summary>
    public class EventSupportButtonChanges : EventBase<bool>
    {
        //发布该事件，订阅的按钮将更新客服按钮的激活状态   true为激活,false为未激活
    }
}
