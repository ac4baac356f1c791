using System;
using System.Linq;

namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Reads and builds the vectors, matrices and quaternions of composite properties by component
	/// index, in the order of each type's index (row-major for matrices).
	/// </summary>
	public static class Composite
	{
		/// <summary>
		/// Reads component index through the type's indexer, or its ToArray where it has none.
		/// </summary>
		public static object Component(object composite, uint index)
		{
			var type = composite.GetType();
			var indexer = type.GetProperty("Item", new[] { typeof(ulong) });
			if (indexer != null)
				return indexer.GetValue(composite, new object[] { (ulong)index });
			return ((Array)type.GetMethod("ToArray", Type.EmptyTypes).Invoke(composite, null)).GetValue(index);
		}

		/// <summary>
		/// Builds a TComposite through its constructor that takes one TScalar per component.
		/// </summary>
		public static object Create<TComposite, TScalar>(object[] components)
		{
			var types = Enumerable.Repeat(typeof(TScalar), components.Length).ToArray();
			return typeof(TComposite).GetConstructor(types).Invoke(components.Select(c => (object)(TScalar)c).ToArray());
		}
	}
}
