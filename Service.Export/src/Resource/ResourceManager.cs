using System;

namespace Resource.Utilities
{
    /// <summary>
    /// The program's texts for this WPF-free library: asked of the resources part's ResourceManager
    /// (WPF, so not referenced here) when the program has it, else the key itself.
    /// </summary>
    internal static class ResourceManager
    {
        /// <summary>
        /// The text stored under key, or the key itself when there is none.
        /// </summary>
        public static string GetResourceValue(string key)
        {
            return Type.GetType("Resource.Utilities.ResourceManager, Resource.Utilities")?.GetMethod("GetResourceValue")?.Invoke(null, new object[] { key }) as string ?? key;
        }
    }
}
