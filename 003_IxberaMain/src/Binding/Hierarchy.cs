/*
 * Walks an entity's descendants depth first, each parent before its children, lazily yielding
 * those of type T; the starting entity itself is never yielded.
 */
namespace Ixbera.Main.Binding
{
	using System.Collections.Generic;
	using Ixbera.Base.Binding;
	
	public static class Hierarchy
	{
		public static IEnumerable<T> FilterSubtree<T>(this IHierarchicalEntity parent)
		{
			foreach (IHierarchicalEntity child in parent.Children)
			{
				if (child is T typed) yield return typed;
				foreach (T target in child.FilterSubtree<T>())
				{
					yield return target;
				}
			}
		}
	}
}
