/*
 * A sealed list view model of entities that also implements IEntityList, with no members of its
 * own.
 */
namespace Ixbera.Base.Binding
{
	public sealed class EntityList : ListViewModel<IEntity>, IEntityList
	{
	}
}
