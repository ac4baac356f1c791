/*
 * Abstract Viewbox base for single-colour hotkey glyphs, with one inherited Tint brush that
 * defaults to cyan and causes a re-render on change. It derives from Viewbox rather than
 * GlyphBase, so it has neither of that class's two tints.
 */
namespace Ixbera.View.Abstractions {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public abstract class GlyphHotkey : Viewbox {
        public static readonly DependencyProperty TintProperty;

        public Brush Tint {
            get {
                return (Brush)this.GetValue(TintProperty);
            }

            set {
                this.SetValue(TintProperty, value);
            }
        }

        static GlyphHotkey ()
        {
            // Inherits lets a Tint set on an ancestor reach every hotkey glyph inside it.
            TintProperty = DependencyProperty.Register("Tint", typeof(Brush), typeof(GlyphHotkey), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Cyan), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(GlyphHotkey), new FrameworkPropertyMetadata(typeof(GlyphHotkey)));
        }

        protected GlyphHotkey ()
        {
        }
    }

}
