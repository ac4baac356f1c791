/*
 * Delegate signature for TeleFeeder instantiate request handlers, taking sender and
 * TeleFeederInstantiateRequestEventArgs.
 */
using Ixbera.Base;
using Ixbera.Main.Modeling;

namespace Ixbera.Main.Design.Extension.Obnevo
{
	public delegate void TeleFeederInstantiateRequestEventHandler(object sender, TeleFeederInstantiateRequestEventArgs e);
}
