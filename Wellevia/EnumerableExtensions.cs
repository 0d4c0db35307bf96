using System;
using System.Collections.Generic;
using System.Linq;

namespace Wellevia
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Performs the action on each item; the items are copied first so the
		/// action may change the source collection.
		/// </summary>
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			// The argument checks run before the ToList snapshot, so they apply even when the
			// source is empty.
			if (source == null) {
				Throw.ArgumentNullException(() => source);
			}
			if (action == null) {
				Throw.ArgumentNullException(() => action);
			}
			foreach (var item in source.ToList()) {
				action(item);
			}
		}
	}
}
