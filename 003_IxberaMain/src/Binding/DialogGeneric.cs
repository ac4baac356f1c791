/*
 * Base for dialogs built from a caption, a glyph and a three-slot button bar. Subclasses call this
 * constructor, then make slots visible and assign their captions and actions.
 */
using Ixbera.Base.Async;

using Ixbera.Base.Binding;



namespace Ixbera.Main.Binding

{

    public abstract class DialogGeneric : Dialog

    {

        private GlyphType _glyph;



        public GlyphType Glyph

        {

            get => _glyph;

            set => Set(ref _glyph, value);

        }



        public DialogGenericButtonBar ButtonBar

        {

            get;

        }



        public DialogGeneric(string caption, GlyphType glyph) : base(null)

        {

            Name = caption;

            Glyph = glyph;



            ButtonBar = new DialogGenericButtonBar();

        }

    }

}
