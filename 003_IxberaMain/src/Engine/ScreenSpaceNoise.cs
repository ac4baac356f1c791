/*
 * Enumerates screen-space noise options, None at zero then three named variants.
 */
namespace Ixbera.Main.Engine
{
	public enum ScreenSpaceNoise : ulong
	{
		None,
		CountryNoise,
		WesternNoise,
		HillbillyNoise
	}
}
