/*
 * Enumerates bounding modes None, Local and Global, None being zero.
 */
namespace Ixbera.Main.Engine
{
	public enum BoundingMode : ulong
	{
		None,
		Local,
		Global
	}
}
