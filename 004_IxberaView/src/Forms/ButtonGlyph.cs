/*
 * A ButtonBase variant that only registers its own type as the key for its default style.
 */
using Ixbera.Base.Binding;
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonGlyph : ButtonBase
    {
        static ButtonGlyph() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonGlyph), new FrameworkPropertyMetadata(typeof(ButtonGlyph)));
    }
}
