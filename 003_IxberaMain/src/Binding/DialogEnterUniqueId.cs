/*
 * Asks the user for a unique identifier under a message. The input is held in a unique-id property
 * that is either created here or supplied by the caller. Ok only closes the dialog, and the
 * entered value is read afterwards through InputId or the property.
 */
using System;

using Ixbera.Base;

using Ixbera.Base.Binding;

using Ixbera.Base.Async;



namespace Ixbera.Main.Binding

{

    public class DialogEnterUniqueId : Dialog

    {

        private GlyphType _glyph;



        public UniqueId InputId

        {

            get => InputIdProperty.Value;

            private set => InputIdProperty.Value = value;

        }



        public GlyphType Glyph

        {

            get => _glyph;

            set => Set(ref _glyph, value);

        }



        public PropertyStaticText MessageProperty

        {

            get;

        }



        public IPropertyUniqueId InputIdProperty

        {

            get;

        }



        public Command OkCommand

        {

            get;

        }



        private void Ok()

        {

            Close();

        }



        public DialogEnterUniqueId(string message, IPropertyUniqueId property = null) : base(null)

        {

            Glyph = GlyphType.DialogInput;

            Name = "Unique Identifier";

            

            MessageProperty = AddFeature(new PropertyStaticText { Value = message });

            // When a caller passes its own property, the dialog edits that object directly, so the
            // value lands there without any copy on Ok.
            InputIdProperty = AddFeature((property == null) ? new PropertyUniqueId { Caption = "InputId" } : property);

            OkCommand = AddFeature(new Command

            {

                Caption = "Ok",

                Glyph = GlyphType.DialogAccept,

                Action = Ok

            });

        }

    }

}
