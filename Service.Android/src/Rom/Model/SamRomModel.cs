namespace Service.Android.Rom.Model
{
    /// <summary>
    /// The firmware identity of a Samsung phone
    /// </summary>
    public class SamRomModel
    {
        public string PDAVersion { get; set; }

        public string CSCVersion { get; set; }

        public string MODEMVersion { get; set; }

        /// <summary>
        /// Sales code (CSC region), e.g. DBT
        /// </summary>
        public string Region { get; set; }

        public string Model { get; set; }
    }
}
