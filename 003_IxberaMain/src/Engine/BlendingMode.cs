/*
 * Enumerates blending modes: Opaque, the zero default, or Translucent.
 */
namespace Ixbera.Main.Engine
{
	public enum BlendingMode : ulong
	{
		Opaque,
		Translucent
	}
}
