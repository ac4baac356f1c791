/*
 * Refills Items with the entity property that Feature picks from each entity, one entry per entity
 * in order; with no Feature set, the column is left empty.
 */
using System;
using System.Collections.Generic;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;

namespace Ixbera.Base.Binding
{
	public class EntityTableReferenceColumn : EntityTableColumn
	{
		public Func<IEntity, IPropertyEntity> Feature { get; set; }

		public override void UpdateItems(IEnumerable<IEntity> entities)
		{
			Items.Clear();

			if (this.Feature != null)
			{
				foreach (var entity in entities)
				{
					var feature = this.Feature(entity);

					Items.Add(feature);
				}
			}
		}
	}
}
