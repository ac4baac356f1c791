using System.Collections.Generic;

namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Changeable list of entities. The members named again here hide their read-only twins, so
	/// that callers of an IEntityList see one of each.
	/// </summary>
	public interface IEntityList : IListViewModel<IEntity>, IReadOnlyEntityList
	{
		new event ListItemsChangedHandler ItemsChanged;
		new ulong Count { get; }
		new IEntity this[ulong index] { get; set; }
		new IEnumerable<TTarget> Filter<TTarget>() where TTarget : class, IEntity;
		new ulong Find(IEntity item);
		new IEntity Get(ulong index);
	}
}
