/*
 * Lazily filters a sequence down to the first element for each key, keeping source order.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
	public static class EnumerableHelper
	{
		public static IEnumerable<TSource> DistinctBy<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
		{
			HashSet<TKey> seenKeys = new HashSet<TKey>();
			foreach (TSource element in source)
			{
				// Add returns false for a key already seen, so later duplicates are skipped.
				if (seenKeys.Add(keySelector(element)))
				{
					yield return element;
				}
			}
		}
	}
}
