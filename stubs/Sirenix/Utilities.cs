// Stand-in for Odin's Sirenix.Utilities: the collection extension the project calls.
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> collection)
        {
            foreach (T item in collection) list.Add(item);
        }
    }
}
