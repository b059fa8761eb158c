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
    }
}
