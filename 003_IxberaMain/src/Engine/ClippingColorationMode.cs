/*
 * Enumerates clipping coloration modes: Adaptive, the zero default, or Uniform.
 */
namespace Ixbera.Main.Engine
{
	public enum ClippingColorationMode : ulong
	{
		Adaptive,
		Uniform
	}
}
