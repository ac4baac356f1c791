/*
 * Any object identified by a read-only UniqueId.
 */
namespace Ixbera.Base
{
	public interface IUniqueObject
	{
		UniqueId Id { get; }
	}
}
