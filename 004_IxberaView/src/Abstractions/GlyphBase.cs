/*
 * Abstract Viewbox base for two-colour glyphs, with PrimaryTint and SecondaryTint brush properties
 * that default to cyan and magenta. Both are inherited and cause a re-render on change, so a tint
 * set on a parent or a style recolours every glyph below it.
 */
namespace Ixbera.View.Abstractions {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public abstract class GlyphBase : Viewbox {
        public static readonly DependencyProperty PrimaryTintProperty;
        public static readonly DependencyProperty SecondaryTintProperty;

        public Brush PrimaryTint {
            get {
                return (Brush)this.GetValue(PrimaryTintProperty);
            }

            set {
                this.SetValue(PrimaryTintProperty, value);
            }
        }
        public Brush SecondaryTint {
            get {
                return (Brush)this.GetValue(SecondaryTintProperty);
            }

            set {
                this.SetValue(SecondaryTintProperty, value);
            }
        }

        static GlyphBase ()
        {
            // Inherits lets a tint set on any ancestor flow to descendant glyphs. Each default
            // brush is created once and shared by every instance that keeps the default.
            PrimaryTintProperty = DependencyProperty.Register("PrimaryTint", typeof(Brush), typeof(GlyphBase), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Cyan), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            SecondaryTintProperty = DependencyProperty.Register("SecondaryTint", typeof(Brush), typeof(GlyphBase), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Magenta), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(GlyphBase), new FrameworkPropertyMetadata(typeof(GlyphBase)));
        }

        protected GlyphBase ()
        {
        }
    }
}
