/*
 * Delegate signature for screenshot handlers, taking sender and ScreenshotEventArgs.
 */
namespace Ixbera.Main.Graphics
{
	public delegate void ScreenshotEventHandler(object sender, ScreenshotEventArgs e);
}
