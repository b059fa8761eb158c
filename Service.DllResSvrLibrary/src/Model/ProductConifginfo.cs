namespace Service.DllResSvrLibrary.Model
{
    /// <summary>
    /// The bind result of one product.
    /// </summary>
    public class ProductConifginfo
    {
        public int productID { get; set; }

        /// <summary>
        /// Empty when bound; "expire", "bind" or another refusal otherwise.
        /// </summary>
        public string Limit { get; set; }

        public string CurrentFeatrue { get; set; }
    }
}
