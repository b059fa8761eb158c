using Core.Tracing.Enum;
using System;

namespace Core.Tracing
{
    /// <summary>
    /// Records a usage action. The analytics service itself is not part of this program: nothing is
    /// sent anywhere. The event text is still built and raised, so the debug viewers can show it.
    /// </summary>
    public class TracingUserAction
    {
        private static readonly TracingUserAction _instance = new TracingUserAction();

        public static TracingUserAction Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Raised with the text of each submitted action.
        /// </summary>
        public event Action<string> SubmitEvent;

        /// <summary>
        /// Where the user came from (a module name), for the "from:" part of the licence events.
        /// </summary>
        public static string CD8 { get; set; }

        /// <summary>
        /// Raised with the same text, as a query string, for the test viewer.
        /// </summary>
        public event Action<string> TestAction;

        private TracingUserAction()
        {
        }

        public void SubmitAction(EventCategory category, EventAction action, string label)
        {
            SubmitAction(category, action.ToString(), label);
        }

        /// <summary>
        /// Records the action; value and nonInteraction are the event value and non-interaction
        /// flag of the analytics service, which nothing here reports.
        /// </summary>
        public void SubmitAction(EventCategory category, EventAction action, string label, string value, bool nonInteraction)
        {
            SubmitAction(category, action, label);
        }

        public void SubmitAction(EventCategory category, string action, string label)
        {
            string query = "ec=" + Uri.EscapeDataString(category.ToString()) + "&ea=" + Uri.EscapeDataString(action) + "&el=" + Uri.EscapeDataString(label ?? string.Empty);
            string text = DateTime.Now.ToString("HH:mm:ss") + " Category:" + category + " Action:" + action + " Label:" + label + "\r\n";
            SubmitEvent?.Invoke(text);
            TestAction?.Invoke(query);
        }
    }
}
