namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Entities that can be read but not changed, such as the dependencies of an entity.
	/// </summary>
	public interface IReadOnlyEntityList : IReadOnlyListViewModel<IEntity>
	{
	}
}
