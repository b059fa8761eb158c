namespace Project.AndroidData.Model
{
    /// <summary>
    /// A phone whose information could not be read
    /// </summary>
    public class ConnectErrorModel
    {
        public string SerialNumber { get; set; }

        public string ErrorMessage { get; set; }
    }
}
