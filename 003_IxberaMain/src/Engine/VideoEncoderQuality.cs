/*
 * Enumerates IVideoEncoder quality levels, from Lowest at zero up to Lossless.
 */
namespace Ixbera.Main.Engine
{
	public enum VideoEncoderQuality : ulong
	{
		Lowest,
		Low,
		Standard,
		High,
		Highest,
		Lossless
	}
}
