/*
 * Refills Items with the entities themselves in input order and skips nulls, so a column over five
 * entities, one of them null, holds four.
 */
using System.Collections.Generic;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;

namespace Ixbera.Base.Binding
{
	public class EntityTableNameColumn : EntityTableColumn
	{
		public override void UpdateItems(IEnumerable<IEntity> entities)
		{
			Items.Clear();

			foreach (var entity in entities)
			{
				if (entity != null)
				{
					Items.Add(entity);
				}
			}
		}
	}
}
