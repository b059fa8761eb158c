using System.Collections.Generic;

namespace Service.DllResSvrLibrary.Model
{
    /// <summary>
    /// One product of an order, as the licence server lists it on activation.
    /// </summary>
    public class OrderInfo
    {
        public int id { get; set; }

        /// <summary>
        /// "true" when the product is already bound to this computer.
        /// </summary>
        public string hasBindCode { get; set; }

        /// <summary>
        /// The feature codes ("35-001".."35-008") the product covers.
        /// </summary>
        public List<string> feature { get; set; } = new List<string>();

        /// <summary>
        /// "feature" (one code), "Toolkit" or "fullToolkit".
        /// </summary>
        public string limitFeature { get; set; }

        /// <summary>
        /// Empty, "expire", "bind" or another refusal.
        /// </summary>
        public string error { get; set; }
    }
}
