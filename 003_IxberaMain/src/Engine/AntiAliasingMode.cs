/*
 * Enumerates anti-aliasing modes, from None at zero to SubpixelMorphological.
 */
namespace Ixbera.Main.Engine
{
	public enum AntiAliasingMode : ulong
	{
		None,
		GaussianLow,
		GaussianHigh,
		FastApproximateLow,
		FastApproximateMedium,
		FastApproximateHigh,
		SubpixelMorphological
	}
}
