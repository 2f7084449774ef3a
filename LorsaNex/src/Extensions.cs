using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace LorsaNex.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Removes every item the predicate matches; returns how many were removed.
        /// </summary>
        public static int Remove<T>(this ObservableCollection<T> collection, Func<T, bool> predicate)
        {
            var matches = collection.Where(predicate).ToList();
            foreach (T item in matches)
            {
                collection.Remove(item);
            }
            return matches.Count;
        }
    }
}
