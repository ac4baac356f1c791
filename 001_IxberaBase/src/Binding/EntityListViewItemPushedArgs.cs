/*
 * Event data that pairs an entity with an unsigned index, both fixed at construction.
 */
using System;

namespace Ixbera.Base.Binding
{
	public sealed class EntityListViewItemPushedArgs : EventArgs
	{
		public IEntity Entity { get; }
		public UInt64 Index { get; }

		public EntityListViewItemPushedArgs(IEntity entity, UInt64 index)
		{
			this.Entity = entity;
			this.Index = index;
		}
	}
}
