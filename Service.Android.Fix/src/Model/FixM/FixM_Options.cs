/*
 * Holds the zone sent with each request; it starts at "2" and is overwritten before every request.
 */
namespace Service.Android.Fix.Model.FixM
{
    public class FixM_Options
    {
        public string zone = "2";
    }
}
