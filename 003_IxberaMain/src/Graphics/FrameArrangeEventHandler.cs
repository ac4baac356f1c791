/*
 * Delegate signature for frame arrange handlers, taking sender and FrameArrangeEventArgs.
 */
namespace Ixbera.Main.Graphics
{
	public delegate void FrameArrangeEventHandler(object sender, FrameArrangeEventArgs e);
}
