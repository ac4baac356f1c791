/*
 * Delegate signature for mouse button handlers, taking sender and MouseButtonEventArgs.
 */
namespace Ixbera.Main.Input
{
	public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}
