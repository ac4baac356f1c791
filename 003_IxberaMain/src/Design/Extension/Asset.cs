/*
 * Abstract base for assets that subclasses clone and that can be copied onto one another. Copying
 * runs from the source side: CopyFrom hands itself to source.CopyTo, which checks the target and
 * passes the work to the item base's copy. Initialize and destroy pair an event subscribe step
 * with its matching unsubscribe step, and persistence adds nothing beyond the item base's data.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;

namespace Ixbera.Main.Design.Extension
{
	public abstract class Asset : ItemBase
	{
		#region Methods

		public abstract Asset Clone();
		/// <summary>
		/// Throws a plain Exception, not ArgumentNullException, when source is null.
		/// </summary>
		public void CopyFrom(Asset source)
		{
			if (source is null)
			{
				throw new Exception($"The source reference cannot be null.");
			}

			source.CopyTo(this);
		}
		public void CopyTo(Asset target)
		{
			if (target is null)
			{
				throw new Exception($"The target reference cannot be null.");
			}

			base.CopyTo(target);
		}

		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			// Call the base class's method.
			base.OnInitialize(dependencies);

			// Subscribe to events.
			this.SubscribeEvents();
		}
		protected override void OnDestroy()
		{
			// Unsubscribe from events.
			this.UnsubscribeEvents();

			// Call the base class's method.
			base.OnDestroy();
		}

		private void SubscribeEvents()
		{
		}
		private void UnsubscribeEvents()
		{
		}

		[EntityDeserialization]
		public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			ItemBase.Deserialize(context, entity);
		}
		[EntitySerialization]
		public static new void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			ItemBase.Serialize(context, entity);
		}

		protected Asset(UniqueId id)
			: base(id)
		{
		}

		#endregion
	}
}
