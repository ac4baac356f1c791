/*
 * Holds the text, margin and size of an overlay item as three bindable property objects, each
 * created in the constructor with a caption and a default value and then registered with
 * AddFeature. The plain Text, Margin and Size accessors read and write the Value of those objects,
 * so code bound to the property objects sees changes made through either path.
 */
using System;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    /// <summary>
    /// Describes a piece of text for overlay display in a user interface.
    /// </summary>
    public class OverlayText : OverlayEntity
    {
        /// <summary>
        /// Reads and writes go straight to TextProperty, so the string starts empty rather than
        /// null.
        /// </summary>
        public string Text
        {
            get{ return TextProperty.Value; }
            set{ TextProperty.Value = value; }
        }
        public Real4 Margin
        {
            get{ return MarginProperty.Value; }
            set{ MarginProperty.Value = value; }
        }
        public double Size
        {
            get{ return SizeProperty.Value; }
            set{ SizeProperty.Value = value; }
        }

        public IPropertyString TextProperty{get;}
        public IPropertyReal4 MarginProperty{get;}
        public IPropertyReal SizeProperty{get;}

        public OverlayText() : base()
        {
            var prop_0 = new PropertyString
            {
                Caption = Format.Caption("Text"),
                Value = String.Empty,
            };
            TextProperty = prop_0;
            AddFeature(prop_0);

            var prop_1 = new PropertyReal4
            {
                Caption = Format.Caption("Margin"),
                Value = Real4.Zero
            };
            MarginProperty = prop_1;
            AddFeature(prop_1);

            // The size defaults to 16.0 and the margin to Real4.Zero, so a new overlay has no
            // margin.
            var prop_2 = new PropertyReal
            {
                Caption = Format.Caption("Size" ),
                Value = 16.0
            };
            SizeProperty = prop_2;
            AddFeature(prop_2);
        }
    }
}
