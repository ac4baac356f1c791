/*
 * Builds the four list-view menu commands, each with a caption and a glyph and bound directly to
 * the matching EntityListView method. It registers them with the base menu so that running any of
 * them raises ItemExecuted.
 */
using System;

using Ixbera.Base.Text;

namespace Ixbera.Base.Binding
{
	public sealed class EntityListViewMenu : CommandMenu
	{
		private EntityListView ListView { get; }

		public ICommand CreateCommand { get; }
		public ICommand SelectCommand { get; }
		public ICommand RemoveCommand { get; }
		public ICommand ClearCommand { get; }

		public EntityListViewMenu(EntityListView listView)
		{
			// The list view is required because its methods are bound as actions below; a null
			// argument throws immediately.
			this.ListView = listView ?? throw new ArgumentNullException(nameof(listView));

			ICommand c;

			this.AddCommand(c = this.CreateCommand = new Command() { Caption = Format.Caption("Create"), Glyph = GlyphType.ItemCreate, Action = this.ListView.Create });
			this.AddCommand(c = this.SelectCommand = new Command() { Caption = Format.Caption("Select"), Glyph = GlyphType.ItemSelect, Action = this.ListView.Select });
			this.AddCommand(c = this.RemoveCommand = new Command() { Caption = Format.Caption("Remove"), Glyph = GlyphType.ItemRemove, Action = this.ListView.Remove });
			this.AddCommand(c = this.ClearCommand  = new Command() { Caption = Format.Caption("Clear"),  Glyph = GlyphType.ItemClear,  Action = this.ListView.Clear  });
		}
	}
}
