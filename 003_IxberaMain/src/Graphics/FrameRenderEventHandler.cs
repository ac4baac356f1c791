/*
 * Delegate signature for frame render handlers, taking sender and FrameRenderEventArgs.
 */
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Graphics
{
	public delegate void FrameRenderEventHandler(object sender, FrameRenderEventArgs e);
}
