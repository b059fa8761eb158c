using Prism.Events;

namespace Project.Events.Language
{
    /// <summary>
    /// 语言更改
    /// </summary>
    public class LanguageChanged : EventBase
    {
        //发布该事件，将更新当前语言
    }
}
