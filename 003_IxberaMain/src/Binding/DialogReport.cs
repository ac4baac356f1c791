/*
 * Shows an informational message under the fixed caption Report with the report glyph, and a
 * single centered Ok button that closes the dialog. It differs from the failure dialog only in
 * caption and glyph.
 */
using Ixbera.Base.Binding;



namespace Ixbera.Main.Binding

{

    public sealed class DialogReport : DialogGeneric

    {

        public PropertyStaticText MessageProperty

        {

            get;

        }



        public DialogReport(string message) : base("Report", GlyphType.DialogReport)

        {

            MessageProperty = AddFeature(new PropertyStaticText { Value = message });



            ButtonBar.CenterButtonCommand.Visible = true;

            ButtonBar.CenterButtonCommand.Caption = "Ok";

            ButtonBar.CenterButtonCommand.Glyph = GlyphType.DialogAccept;

            ButtonBar.CenterButtonCommand.Action = Close;

        }

    }

}
