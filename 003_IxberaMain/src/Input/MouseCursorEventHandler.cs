/*
 * Delegate signature for cursor handlers, taking sender and MouseCursorEventArgs.
 */
namespace Ixbera.Main.Input
{
	public delegate void MouseCursorEventHandler(object sender, MouseCursorEventArgs e);
}
