/*
 * Recursive walks and Resource filters: Flatten and Traverse follow a child selector, and the
 * filters return new lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Keysight.TestingLab.Common.Entities;


namespace Keysight.TestingLab.Common.ExtensionMethods
{
    public static class IEnumerableExtensionMethods
    {
        /// <summary>
        /// Lazily yields descendants before the given items: for A with children B and C, where B
        /// has child D, [A] gives D, B, C, A. Leaves must return an empty sequence, not null.
        /// </summary>
        public static IEnumerable<T> Flatten<T>(this IEnumerable<T> e, Func<T, IEnumerable<T>> f) => e.SelectMany(c => f(c).Flatten(f)).Concat(e);

        /// <summary>
        /// Calls func on each non-null item before descending into what it returns, so the side
        /// effects of func are the only result.
        /// </summary>
        public static void Traverse<T>(this IEnumerable<T> e, Func<T, IEnumerable<T>> func)
        {
            foreach (T c in e)
            {
                if (c != null)
                {
                    func(c).Traverse(func);
                }
            }
        }

        public static List<Resource> GetResourcesByName(this IEnumerable<Resource> e, string name) => e.Where(r => string.Equals(r.Name, name)).ToList();

        public static List<Resource> GetResourcesByMetadata(this IEnumerable<Resource> e, IEnumerable<KeyValuePair<string, string>> metadata) => e.Where(r =>
        {
            foreach (KeyValuePair<string, string> m in metadata)
            {
                // Every filter pair must be present with an exactly equal value, and an empty
                // filter matches every resource.
                if (!r.Metadata.ContainsKey(m.Key) || r.Metadata[m.Key] != m.Value)
                {
                    return false;
                }
            }

            return true;
        }).ToList();

        /// <summary>
        /// Each resource must have a non-null Lab, because the match reads Lab.Name with ordinal
        /// comparison.
        /// </summary>
        public static List<Resource> GetResourcesInLab(this IEnumerable<Resource> e, string lab) => e.Where(r => string.Equals(r.Lab.Name, lab)).ToList();
    }
}
