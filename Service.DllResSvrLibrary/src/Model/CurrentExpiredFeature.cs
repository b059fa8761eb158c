namespace Service.DllResSvrLibrary.Model
{
    /// <summary>
    /// The licence state of one feature, kept in the local store as the licence server granted it.
    /// </summary>
    public class CurrentExpiredFeature
    {
        /// <summary>
        /// The feature code, "35-001".."35-008".
        /// </summary>
        public string FeatureName { get; set; }

        /// <summary>
        /// Empty when active; "expire", "bind" or another refusal otherwise.
        /// </summary>
        public string LimitStr { get; set; }

        public string OrderID { get; set; }
        public int ProductID { get; set; }

        /// <summary>
        /// "-1" or empty: no expiry.
        /// </summary>
        public string ExpiredTime { get; set; }
    }
}
