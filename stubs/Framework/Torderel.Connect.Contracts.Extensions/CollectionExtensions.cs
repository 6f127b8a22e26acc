/*
 * Stand-in for the Connect service bus: adds a sequence of items to a collection.
 */
using System.Collections.Generic;

namespace Torderel.Connect.Contracts.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
