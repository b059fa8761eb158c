using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Utilities.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Add(item);
        }

        /// <summary>
        /// Reorders the collection in place, by key descending (a stable sort).
        /// </summary>
        public static void Desc<T, K>(this ObservableCollection<T> collection, Func<T, K> key)
        {
            T[] sorted = collection.OrderByDescending(key).ToArray();
            for (int i = 0; i < sorted.Length; i++)
            {
                int from = collection.IndexOf(sorted[i]);
                if (from != i)
                    collection.Move(from, i);
            }
        }
    }
}
