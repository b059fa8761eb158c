using System.Windows.Media;

namespace Resource.Utilities
{
    /// <summary>
    /// A language the program ships: its order in the list, culture name, own name and flag.
    /// </summary>
    public class LanguageModel
    {
        public int LIndex { get; set; }

        public string LKey { get; set; }

        public string LName { get; set; }

        public ImageSource LImageSource { get; set; }
    }
}
