/*
 * Publishes a FeatureActivatedInfo that lists feature names as strings.
 */
using Prism.Events;
using System.Collections.Generic;

namespace Project.Events
{
    public class FeatureActivatedEvent : EventBase<FeatureActivatedInfo>
    {
        //功能被激活后，会发布通知，订阅了的页面或功能，会做出对应变化
    }

    public class FeatureActivatedInfo//这里包含该激活了的功能
    {
        /// <summary>
        /// Starts as an empty list rather than null, so subscribers can iterate it directly.
        /// </summary>
        public List<string> Features { get; set; } = new List<string>();
    }
}
