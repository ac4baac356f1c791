/*
 * Enumerates IVideoEncoder codecs: VP8 at zero, then VP9 and AV1.
 */
namespace Ixbera.Main.Engine
{
	public enum VideoCodecType : ulong
	{
		VP8,
		VP9,
		AV1
	}
}
