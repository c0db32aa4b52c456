/*
 * Builds a dictionary from a sequence like ToDictionary does, but repeated keys do not make it
 * fail.
 */
using System;
using System.Collections.Generic;

namespace Pelrovio.Core.Helpers
{
    public static class DictionaryHelper
    {
        public static Dictionary<TKey, TElement> ToDictionaryIgnoreDuplicates<TSource, TKey, TElement>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector,
            Func<TSource, TElement> elementSelector)
        {
            var dictionary = new Dictionary<TKey, TElement>();
            foreach (var s in source)
            {
                // Assigning through the indexer overwrites any earlier entry, so the last element
                // with a given key wins; a null key still throws.
                dictionary[keySelector(s)] = elementSelector(s);
            }

            return dictionary;
        }
    }
}
