/*
 * Refills Items with the logical property that Feature picks for each entity, one entry per entity
 * in input order; if Feature is null, Items is only cleared.
 */
using System;
using System.Collections.Generic;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;

namespace Ixbera.Base.Binding
{
	public class EntityTableToggleColumn : EntityTableColumn
	{
		public Func<IEntity, IPropertyLogical> Feature { get; set; }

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
