/*
 * Lets the user pick a color, starting either from a given color or from a color property's
 * current value. Ok copies the picker's color into Choice and, when a property was given, writes
 * it back into that property before closing. Cancel closes without touching either, so Choice
 * stays null.
 */
using System;

using Ixbera.Base.Async;

using Ixbera.Base.Binding;



namespace Ixbera.Main.Binding

{

    public sealed class DialogColorPicker : Dialog

    {

        private GlyphType _Glyph;



        public ColorPickerModel ColorPicker

        {

            get;

        }



        public Base.Color? Choice

        {

            get;

            private set;

        }



        public IPropertyColor Property

        {

            get;

            private set;

        }



        public GlyphType Glyph

        {

            get => _Glyph;

            set => Set(ref _Glyph, value);

        }



        public ICommand OkCommand

        {

            get;

        }



        public ICommand CancelCommand

        {

            get;

        }



        /// <summary>
        /// Property is null when the color-only constructor was used, so in that case only Choice
        /// is set.
        /// </summary>
        private void Ok()

        {

            if ((Property != null))

            {

                Property.Value = ColorPicker.Color;

            }



            Choice = ColorPicker.Color;

            Close();

        }



        private void Cancel()

        {

            Close();

        }



        /// <summary>
        /// Chains to the color constructor with the property's current value, then records the
        /// property so Ok can write back to it.
        /// </summary>
        public DialogColorPicker(IPropertyColor property)

        : this(property.Value)

        {

            Property = property;

        }



        public DialogColorPicker(Base.Color color)

        : base(null)

        {

            Name = "Color Picker";

            Glyph = GlyphType.DialogColor;



            ColorPicker = new ColorPickerModel

            {

                Color = color

            };

            OkCommand = AddFeature(new Command

            {

                Caption = "Ok",

                Glyph = GlyphType.DialogAccept,

                Action = Ok,

            });

            CancelCommand = AddFeature(new Command

            {

                Caption = "Cancel",

                Glyph = GlyphType.DialogReject,

                Action = Cancel,

            });

        }

    }

}
