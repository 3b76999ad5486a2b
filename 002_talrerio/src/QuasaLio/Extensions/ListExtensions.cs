/*
 * Yields elements lazily in source order and keeps only the first element for each key;
 * HashSet.Add returns false for a key already seen, so later duplicates are skipped.
 */
using System;
using System.Collections.Generic;

namespace QuasaLio.Extensions
{
    public static class ListExtensions
    {
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}
