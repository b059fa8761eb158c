using System.Windows;
using System.Windows.Media;

namespace Resource.Utilities
{
    /// <summary>
    /// Looks up the program's resources (brushes, strings of the current language) in the
    /// application's resource dictionaries.
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// The brush stored under key, or null when there is none.
        /// </summary>
        public static Brush GetBrushValue(string key)
        {
            return Application.Current.TryFindResource(key) as Brush;
        }

        /// <summary>
        /// The text stored under key in the current language, or the key itself when there is none.
        /// </summary>
        public static string GetResourceValue(string key)
        {
            return Application.Current?.TryFindResource(key) as string ?? key;
        }

        /// <summary>
        /// The image stored under key, or null when there is none.
        /// </summary>
        public static ImageSource GetImageSourceValue(string key)
        {
            return Application.Current?.TryFindResource(key) as ImageSource;
        }

        /// <summary>
        /// Whatever is stored under key, or null when there is none.
        /// </summary>
        public static object GetResourceObject(string key)
        {
            return Application.Current?.TryFindResource(key);
        }
    }
}
