/*
 * Reports a failure message in a dialog whose only visible button, in the center, closes it. The
 * password dialog opens one to refuse an empty entry.
 */
using Ixbera.Base.Binding;



namespace Ixbera.Main.Binding

{

    public sealed class DialogFailure : DialogGeneric

    {

        public PropertyStaticText MessageProperty

        {

            get;

        }



        public DialogFailure(string message) : base("Failure", GlyphType.DialogFailure)

        {

            MessageProperty = AddFeature(new PropertyStaticText { Value = message });



            ButtonBar.CenterButtonCommand.Visible = true;

            ButtonBar.CenterButtonCommand.Caption = "Ok";

            ButtonBar.CenterButtonCommand.Glyph = GlyphType.DialogAccept;

            ButtonBar.CenterButtonCommand.Action = Close;

        }

    }

}
