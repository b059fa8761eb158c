using System.Collections.Generic;

namespace Project.Shell.Utilities.UpdateConfig
{
    /// <summary>
    /// What the update server tells the program.
    /// </summary>
    public class AutoUpdate
    {
        private static readonly AutoUpdate _instance = new AutoUpdate();

        private AutoUpdate()
        {
        }

        public static AutoUpdate Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The exit coupon offered in each language, by two-letter culture name ("jp" for
        /// Japanese); null until an update check has filled it.
        /// </summary>
        public Dictionary<string, string> CouponDict { get; set; }
    }
}
