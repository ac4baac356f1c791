/*
 * Delegate signatures for parameterless command actions and list item push events.
 */
namespace Ixbera.Base.Binding
{
	public delegate void CommandAction();
	public delegate void EntityListViewItemPushedHandler(object sender, EntityListViewItemPushedArgs e);
}
