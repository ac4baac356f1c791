/*
 * Enumerates mapping modes, None at zero followed by four mapping kinds.
 */
namespace Ixbera.Main.Engine
{
	public enum MappingMode : ulong
	{
		None,
		Volume,
		Texture,
		DirectionAngle,
		PlaneAngle
	}
}
