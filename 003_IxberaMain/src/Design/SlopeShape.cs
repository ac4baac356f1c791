/*
 * Enumerates ISlopeBuilder shapes; Free is zero and so the default.
 */
namespace Ixbera.Main.Design
{
	public enum SlopeShape : ulong
	{
		Free,
		Rounded,
		Angular
	}
}
