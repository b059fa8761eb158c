using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Resource.Utilities
{
    /// <summary>
    /// The program's texts for this WPF-free library: read from the language dictionary of the
    /// resources part (linked in as an embedded resource), since the WPF look-up is out of reach here.
    /// </summary>
    internal static class ResourceManager
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static XElement _dictionary;

        /// <summary>
        /// The text stored under key, or the key itself when there is none.
        /// </summary>
        public static string GetResourceValue(string key)
        {
            if (_dictionary == null)
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Resource.Utilities.Language.en-US.xaml"))
                {
                    _dictionary = XElement.Load(stream);
                }
            }
            return _dictionary.Elements().FirstOrDefault(e => (string)e.Attribute(Xaml + "Key") == key)?.Value ?? key;
        }
    }
}
