/*
 * Refills Items with the feature that Feature picks from each entity, keeping input order and
 * including null results; with no Feature set, Items is only cleared.
 */
using System;
using System.Collections.Generic;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;

namespace Ixbera.Base.Binding
{
	public class EntityTableTextColumn : EntityTableColumn
	{
		public Func<IEntity, IFeature> Feature { get; set; }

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
