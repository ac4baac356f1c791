/*
 * Shows a message under a caption, glyph and text alignment all chosen by the caller, with a
 * single centered Ok button that closes the dialog. Unlike the failure and report dialogs, nothing
 * about its look is fixed.
 */
using Ixbera.Base.Binding;



namespace Ixbera.Main.Binding

{

    public sealed class DialogMessage : DialogGeneric

    {

        public PropertyStaticText MessageProperty

        {

            get;

        }



        public DialogMessage(string caption, string message, TextAlignment alignment, GlyphType glyph)

        : base(caption, glyph)

        {

            MessageProperty = AddFeature(new PropertyStaticText

            {

                Value = message,

                Alignment = alignment

            });



            ButtonBar.CenterButtonCommand.Visible = true;

            ButtonBar.CenterButtonCommand.Caption = "Ok";

            ButtonBar.CenterButtonCommand.Glyph = GlyphType.DialogAccept;

            ButtonBar.CenterButtonCommand.Action = Close;

        }

    }

}
