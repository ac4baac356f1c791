/*
 * Delegate signature for keyboard handlers, taking sender and KeyboardEventArgs.
 */
namespace Ixbera.Main.Input
{
	public delegate void KeyboardEventHandler(object sender, KeyboardEventArgs e);
}
