/*
 * ROM details from the server. FixM builds the download path from version and filename, checks
 * files against md5, and passes Validate to the sideload.
 */
namespace Service.Android.Fix.Model.FixM
{
    public class RomInfo
    {
        public string type { get; set; }
        public string device { get; set; }
        public string name { get; set; }
        public string descriptionUrl { get; set; }
        /// <summary>
        /// Compared with file hashes ignoring case.
        /// </summary>
        public string md5 { get; set; }
        public string codebase { get; set; }
        public string branch { get; set; }
        public string filename { get; set; }
        public string filesize { get; set; }
        public string version { get; set; }
        public string Validate { get; set; }
        public int Erase { get; set; }
        public string bigversion { get; set; }
    }

}
