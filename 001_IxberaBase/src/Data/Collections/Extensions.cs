/*
 * Extension helpers: one removes each item of a sequence from a collection, the other runs an
 * action per element, and a null action still enumerates the whole sequence.
 */
using System;
using System.Collections.Generic;

namespace Ixbera.Base.Data.Collections
{
	public static class Extensions
	{
		public static void Remove<T>(this ICollection<T> collection, IEnumerable<T> range)
		{
			foreach (T item in range)
			{
				collection.Remove(item);
			}
		}

		public static void Execute<T>(this IEnumerable<T> range, Action<T> action)
		{
			foreach (T item in range)
			{
				action?.Invoke(item);
			}
		}
	}
}
