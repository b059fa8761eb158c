/*
 * The payload callback lets a subscriber hand back a function that returns a WPF Rect.
 */
using Prism.Events;
using System;
using System.Windows;

namespace Project.Events
{
    public class EventGetSupportPosition : EventBase<Action<Func<Rect>>>
    {
        //获取客服按钮的位置
    }
}
