/*
 * Publishes an EnableChangedModel that names which kind of enable state changed, chosen from
 * EnableChangedType.
 */
using Prism.Events;

namespace Project.Events.EnableChanged
{
    public class EnableChangedPublishEvent : EventBase<EnableChangedModel>
    {
    }

    public class EnableChangedModel
    {
        public EnableChangedType ChangedType { get; set; }

        /// <summary>
        /// True when the area named by ChangedType is now enabled.
        /// </summary>
        public bool IsEnable { get; set; }
    }

    public enum EnableChangedType 
    {
        //切换语言
        SwitchLanguage,

        //激活偏好
        ActivationPreference,

        // Buttons a running task disabled
        ButtonEnabled
    }
}
