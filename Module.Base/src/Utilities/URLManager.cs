using Resource.Utilities;

namespace Module.Base.Utilities
{
    /// <summary>
    /// Builds the purchase and renewal links, tagged with the page the user came from.
    /// </summary>
    public class URLManager
    {
        private static readonly URLManager _instance = new URLManager();

        private static PageType _tracingPage = PageType.Activate;

        public static URLManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The software id the links and the tracking carry (the coupon link names the same id).
        /// </summary>
        public string URL_Swid
        {
            get { return "12"; }
        }

        /// <summary>
        /// Records the page a purchase comes from, for the link built next.
        /// </summary>
        public static void SetTracing(PageType page)
        {
            _tracingPage = page;
        }

        /// <summary>
        /// The buy page (resource URL_Buy) for page; isExpire true asks for a renewal, false for more
        /// computers on the licence, null for a new purchase.
        /// </summary>
        public string GetBuyURL(PageType page, bool? isExpire)
        {
            string type = isExpire == null ? "buy" : (isExpire == true ? "renew" : "upgrade");
            return ResourceManager.GetResourceValue("URL_Buy") + "?page=" + page + "&from=" + _tracingPage + "&swid=" + URL_Swid + "&type=" + type;
        }
    }
}
