/*
 * An internal type with no members beyond a parameterless constructor.
 */
namespace Ixbera.Base.Binding
{
	class EntityTableRow
	{
		public EntityTableRow()
		{
		}
	}
}
