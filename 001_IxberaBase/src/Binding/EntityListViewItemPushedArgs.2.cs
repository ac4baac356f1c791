/*
 * Event data carrying the unsigned index of a pushed list item.
 */
namespace Ixbera.Base.Binding
{
	public sealed class EntityListViewItemPushedArgs : System.EventArgs
	{
		public ulong Index { get; }

		public EntityListViewItemPushedArgs(ulong index) =>
			Index = index;
	}
}
