/*
 * Enumerates lighting modes: Unlit at zero, MatCap, then BlinnPhong.
 */
namespace Ixbera.Main.Engine
{
	public enum LightingMode : ulong
	{
		Unlit,
		MatCap,
		BlinnPhong
	}
}
