/*
 * Holds a driver's release name together with its original name.
 */
namespace Core.Samsung.Model
{
    public class DriverModel
    {
        public string ReleaseName { get; set; }
        
        public string OriginalName { get; set; }
    }
}
