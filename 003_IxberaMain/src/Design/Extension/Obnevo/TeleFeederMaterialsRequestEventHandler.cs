/*
 * Delegate signature for TeleFeeder materials request handlers, taking sender and
 * TeleFeederMaterialsRequestEventArgs.
 */
using Ixbera.Base;
using Ixbera.Main.Modeling;

namespace Ixbera.Main.Design.Extension.Obnevo
{
	public delegate void TeleFeederMaterialsRequestEventHandler(object sender, TeleFeederMaterialsRequestEventArgs e);
}
