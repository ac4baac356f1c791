/*
 * Builds a generic dialog captioned Warning that shows the given message and turns its center
 * button into a visible Ok button whose action closes the dialog.
 */
namespace Ixbera.Main.Binding
{
	using Ixbera.Base.Binding;
	
	public sealed class DialogWarning : DialogGeneric
	{
		public PropertyStaticText MessageProperty
		{
			get;
		}

		public DialogWarning(string message) : base("Warning", GlyphType.DialogWarning)
		{
			AddFeature(this.MessageProperty = new PropertyStaticText() { Value = message } );
			ButtonBar.CenterButtonCommand.Visible = true;
			ButtonBar.CenterButtonCommand.Caption = "Ok";
			ButtonBar.CenterButtonCommand.Glyph = GlyphType.DialogAccept;
			ButtonBar.CenterButtonCommand.Action = Close;
		}
	}
}
