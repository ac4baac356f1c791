/*
 * A ButtonBase variant that only registers its own type as the key for its default style.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonSmallGlyph : ButtonBase
    {
        static ButtonSmallGlyph() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonSmallGlyph), new FrameworkPropertyMetadata(typeof(ButtonSmallGlyph)));
    }
}
