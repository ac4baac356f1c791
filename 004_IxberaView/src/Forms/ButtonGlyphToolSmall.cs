/*
 * A ButtonBase subclass that exists so XAML can give it its own default style by type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonGlyphToolSmall : ButtonBase
    {
        static ButtonGlyphToolSmall() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonGlyphToolSmall), new FrameworkPropertyMetadata(typeof(ButtonGlyphToolSmall)));
    }
}
