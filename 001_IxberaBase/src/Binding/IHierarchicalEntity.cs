/*
 * An entity with one parent and a child list, linked and unlinked through explicit calls.
 */
using System.Collections.Generic;

namespace Ixbera.Base.Binding
{
	public interface IHierarchicalEntity : IEntity
	{
		IHierarchicalEntity Parent { get; }
		IEnumerable<IHierarchicalEntity> Children { get; }
		IEntityList ChildrenList { get; }

		void LinkParent(IHierarchicalEntity value);
		void UnlinkSubtree();
	}
}
