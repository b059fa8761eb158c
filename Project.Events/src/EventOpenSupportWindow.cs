/*
 * Carries an OpenSupportWindowParameter to subscribers, which bundles an integer checkType, the
 * online-support flag and a string el.
 */
using Prism.Events;

namespace Project.Events
{
    public class EventOpenSupportWindow : EventBase<OpenSupportWindowParameter>
    {
        //请求打开客服窗口
    }

    public class OpenSupportWindowParameter
    {
        public int checkType { get; set; }
        /// <summary>
        /// 是否显示在线客服
        /// </summary>
        public bool IsShowOlineSupport { get; set; }

        public string el { get; set; }
    }
}
