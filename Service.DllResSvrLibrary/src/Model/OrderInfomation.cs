using System.Collections.Generic;

namespace Service.DllResSvrLibrary.Model
{
    /// <summary>
    /// A bound product of an order, kept in the local store as the licence server granted it.
    /// </summary>
    public class OrderInfomation
    {
        public string OrderID { get; set; }
        public int ProductID { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// "feature", "Toolkit" or "fullToolkit".
        /// </summary>
        public string LimitFeature { get; set; }

        /// <summary>
        /// Devices the licence allows; -1 = unlimited.
        /// </summary>
        public int Max_used_Limited { get; set; }

        /// <summary>
        /// Computers the licence allows; -1 = unlimited.
        /// </summary>
        public int Max_Bind_Limited { get; set; }

        public List<string> userDevice { get; set; }
        public int alreadyBindCount { get; set; }
        public List<string> Features { get; set; } = new List<string>();
        public bool hadBindCode { get; set; }
        public string error { get; set; }
        public string OverTime { get; set; }
    }
}
