/*
 * Delegate signature for wheel handlers, taking sender and MouseWheelEventArgs.
 */
namespace Ixbera.Main.Input
{
	public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);
}
